using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flying-coins effect: Spawn sends count coins, one every interval seconds, from a start to a
/// target transform (the given ones, else from and to); each coin flies flightTime seconds and is
/// removed on arrival. Stop ends the spawning and lets the flying coins arrive; Reset removes them
/// all at once.
/// </summary>
public class CoinMover : MonoBehaviour
{
    public GameObject prefabCoin;
    public Transform from;
    public Transform to;
    public int count = 10;
    public float interval = 0.05f;
    public float flightTime = 0.5f;

    Transform spawnFrom;
    Transform spawnTo;
    int coinsLeft;
    float spawnTimer;
    List<Transform> coins = new List<Transform>();
    List<Vector3> coinStarts = new List<Vector3>();
    List<float> coinAges = new List<float>();

    public void Spawn(Transform from_ = null, Transform to_ = null)
    {
        spawnFrom = from_ != null ? from_ : from;
        spawnTo = to_ != null ? to_ : to;
        coinsLeft = count;
        spawnTimer = 0f;
    }

    public void Stop()
    {
        coinsLeft = 0;
    }

    public void Reset()
    {
        Stop();
        foreach (Transform coin in coins)
        {
            if (coin != null)
            {
                Destroy(coin.gameObject);
            }
        }
        coins.Clear();
        coinStarts.Clear();
        coinAges.Clear();
    }

    void Update()
    {
        spawnTimer -= Time.deltaTime;
        while (coinsLeft > 0 && spawnTimer <= 0f)
        {
            Transform coin = Instantiate(prefabCoin, transform, false).transform;
            coin.position = spawnFrom.position;
            coins.Add(coin);
            coinStarts.Add(spawnFrom.position);
            coinAges.Add(0f);
            coinsLeft--;
            spawnTimer += interval;
        }

        for (int i = coins.Count - 1; i >= 0; i--)
        {
            coinAges[i] += Time.deltaTime;
            float t = coinAges[i] / flightTime;
            if (t >= 1f || coins[i] == null)
            {
                if (coins[i] != null)
                {
                    Destroy(coins[i].gameObject);
                }
                coins.RemoveAt(i);
                coinStarts.RemoveAt(i);
                coinAges.RemoveAt(i);
            }
            else
            {
                coins[i].position = Vector3.Lerp(coinStarts[i], spawnTo.position, t);
            }
        }
    }
}

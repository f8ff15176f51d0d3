/*
 * Polls each frame for a tap end or left-click release and acts on where it landed in screen
 * pixels: the top-left 120 by 100 corner makes the skater faint, and a 200-pixel-wide strip
 * centred at the top unpauses and reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;



public class ReloadLevel : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }



    // Update is called once per frame
    void Update()
    {
        GameProfile profile = GameProfile.Instance;

        if ((Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0))
        {
            Vector2 clickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            Game game = Global.global.game;
            if (clickPos.x < 120 && clickPos.y > (Screen.height - 100))
            {
                // fainting
                game.skater.doFaint(false);
            }
            else if (clickPos.x > Screen.width * 0.5f - 100 && clickPos.x < Screen.width * 0.5f + 100
            && clickPos.y > (Screen.height - 100))
            {
                Game.SetPause(false);
                SceneManager.LoadScene(SceneManagerHelper.ActiveSceneName);
            }
        }
    }
}

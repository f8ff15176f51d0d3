/*
 * Shows a currency amount on a reward popup node and picks the coin, cash or spark particle system
 * by currency code. The label counts up by factor while the node animates. Update re-runs Set
 * every frame until animationEnded is true, and because of ExecuteInEditMode this also happens in
 * the editor. Show skips the count by setting factor to 1.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Rewired;

using UnityEngine.Purchasing;

using CI.QuickSave;
using Immersive.OrientationHelper;

using UnityStandardAssets.ImageEffects;

using TMPro;


using Facebook.Unity;
using ExitGames.Client.Photon;

[ExecuteInEditMode]
public class GameEngineRewardPopupNodeCurrency : GameEngineRewardPopupNode
{
	public uint amount = 100000;
    public string currency = "CN";
    [SerializeField]
    private ParticleSystem particleSystemCoin;
    [SerializeField]
    private ParticleSystem particleSystemCash;
    [SerializeField]
    private ParticleSystem particleSystemSpark;
    public float factor = 0.0f;

    public override void Awake()
    {
        base.Awake();
        animationEnded = false;
        // All three emitters start silent; Set only chooses which one the node uses.
        particleSystemCoin.enableEmission = false;
        particleSystemCash.enableEmission = false;
        particleSystemSpark.enableEmission = false;
    }

    public void SetCurrency(uint _amount, string _currency)
    {
        amount = _amount;
        currency = _currency;
    }

    public void Update()
    {
        if (animationEnded == true)
        {
            return;
        }
        Set();
    }

    public override void Show()
    {
        // Without animation, the label jumps straight to the full amount. Set picks the
        // currency's particle system before the reveal plays it.
        factor = 1.0f;
        Set();
        base.Show();
    }

    public void Set()
    {
        // The value is truncated and clamped to 1: an amount of 100000 at factor 0.25 shows 25000,
        // while factor 0 shows 1.
        int newAmount = (int)(amount * factor);
        if (newAmount < 1)
        {
            newAmount = 1;
        }

        label.text = string.Empty + newAmount;

        switch (currency)
        {
            case ("CN"):
            {
                particleSystem = particleSystemCoin;
                // The plural depends on amount rather than newAmount, so it stays fixed while the
                // number counts up.
                label.text +=  " Coin" + (amount > 1 ? "s" : string.Empty);
                break;
            }
            case ("CA"):
            {
                particleSystem = particleSystemCash;
                label.text +=  " Cash";
                break;
            }
            default:
            {
                particleSystem = particleSystemSpark;
                // Any other code, such as XP or SP, is appended as it stands after a space.
                label.text += " "  + currency;
                break;
            }
        }
    }
};

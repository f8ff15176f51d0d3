using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeReward : MenuButtonGameMode
{
    public Text labelScrollText;
    public RectTransform imageAvailable;

    // -----------------------------------------------------------------------------------
    // OnUpdate
    // -----------------------------------------------------------------------------------
    public override void OnUpdate()
    {
        // Both branches set the same text.
        slidingTextOnline = "点击查看更多精彩!!!";

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() && GameEngineSingleton<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency())
        {
            slidingTextOnline = "点击查看更多精彩!!!";
        }


        base.OnUpdate();
        if (!menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
        {
            DisableItem();
        }

        if (GameEngineSingleton<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency())
        {
            imageAvailable.gameObject.SetActive(true);
        }
        else
        {
            imageAvailable.gameObject.SetActive(false);
        }

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            if (!menuGameMode.rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked)
            {
                // Fades the header while the rewards menu has never been opened.
                menuGameMode.menuHeader.FadeOutPanel(0.3f);
            }
        }
    }

    public override void OnClicked()
    {
        // The button on the NodeShop object ignores clicks.
        if (gameObject.name == "NodeShop")
        {
            return;
        }
            base.OnClicked();
            // This cast assumes menuToOpen is a MenuShop. A different menu type would give null
            // and throw.
            if (menuToOpen != null) {
                (menuToOpen as MenuShop).ShowCategories();
            }
    }

    // -----------------------------------------------------------------------------------
    // Start
    // -----------------------------------------------------------------------------------
    public override void Start()
    {
        base.Start();
        slidingTextOnline = "点击查看更多精彩!!!";
        slidingTextOffline = "点击查看更多精彩!!!";
        labelScrollText.text = slidingTextOnline;
    }
}

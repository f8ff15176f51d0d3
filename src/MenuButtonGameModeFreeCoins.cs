using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuButtonGameModeFreeCoins : MenuButtonGameMode ,IPointerClickHandler
{
    public Text labelScrollText;
    public RectTransform imageAvailable;

    public CoinMover coinMover;

    public override void Start()
    {
        base.Start();
        // Weight 0 for autoplay.
        autoPlayWeight = 0;

        slidingTextOffline = "点击看视频免费得50金币";

        FindchildWithCondition.Instance.FindDescendant(transform, "LabelTitle").GetComponent<Text>().text = "免费金币";
        FindchildWithCondition.Instance.FindDescendant(transform, "LabelFreeCoins").GetComponent<Text>().text = "+50";
        FindchildWithCondition.Instance.FindDescendant(transform, "FreeCoins").gameObject.SetActive(false);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // The coin animation is cleared on every refresh.
        coinMover.Reset();

        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            if (!menuGameMode.rewardOpenedRewardsMenu.unlockedOrOfflineCacheUnlocked || !menuGameMode.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked)
            {
                DisableItem();
            }
        }
        else
        {
            DisableItem();
        }
    }

    public override void OnClicked()
    {
        // The base click opens menuToOpen, if one is set, before the video logic runs.
        base.OnClicked();
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        if (GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
        {
            GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnVideoWatched);
        }
        else
        {
            // With no video available, the items menu opens on the CN currency.
            GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems);
            GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CN");
        }
    }

    public void OnVideoWatched()
    {
        VideoReward reward = GameEngineSingleton<PlayerAccount>.Instance.GetVideoReward();

        if (reward != null)
        {
            GameEngineItemDefinition rewardItem = GameEngineSingleton<PlayerAccount>.Instance.GetReward(reward.Reward);

            if (rewardItem != null)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.AddVirtualCurrency(rewardItem, "Offer");
                GameEngineSingleton<PlayerAccount>.Instance.GrantItem(rewardItem);

                // Plays 20 coin sprites.
                coinMover.count = 20;
                coinMover.Spawn();
            }
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        coinMover.Reset();
    }

    /// <summary>
    /// Adds 50 to the offline CN balance stored in the plist, which defaults to 100. With no stored
    /// value the balance becomes 150.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("200", msg =>
        {
            int cnBalanceCache = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("OfflineAccount_Currency_CN", 100);
            cnBalanceCache += 50;
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("OfflineAccount_Currency_CN", cnBalanceCache);
            GameEngineSingleton<PlayerAccount>.Instance.OnVirtualCurrencyChanged();
            // The plist is saved so the new balance persists.
            GameEngineSingleton<GameEngineStorage>.Instance.Save();
        });
    }
}

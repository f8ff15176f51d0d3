/*
 * Drives the menu header bar: player name, profile picture, XP bar, currency labels, offer button,
 * tournament countdown, availability badges and two decorative animations. Awake subscribes to
 * static purchase, config and account events and OnDestroy removes the same handlers; most of them
 * funnel into UpdateHeader, which refreshes the user data and switches the header between its
 * logged-in and offline looks. OnMenuOpen starts two timed refresh loops (badges, then tournament
 * and offer timers) that OnMenuClose cancels. The fade methods only set flags and a target alpha,
 * which Update then eases toward every frame.
 */
using FenneVioCommon;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MenuHeader : MonoBehaviour {
    /// <summary>
    /// When this item is not unlocked, UpdateHeader greys out and disables buttonShop in the
    /// logged-in branch.
    /// </summary>
    public GameEngineItemDefinition rewardPlayedTutorial;

    public Button[] buttonsHeader;
    /// <summary>
    /// UpdateHeader disables and greys these buttons while the user is not logged in, and
    /// re-enables them with white colors once logged in.
    /// </summary>
    public Button[] buttonsHeaderDisabledOfflineMode;
    /// <summary>
    /// Its ColorBlock is the template UpdateHeader copies when recoloring
    /// buttonsHeaderDisabledOfflineMode; Start hides this button itself.
    /// </summary>
    public Button buttonLeaderboards;
    public Button buttonHome;
    public Button buttonFriends;
    public Button buttonWheel;
    public Button buttonCoins;
    public Button buttonShop;
    public Button buttonLogo;
    public Button buttonMessages;
    public Button buttonOffer;
    /// <summary>
    /// OnOfferChanged places and colors this label from the active offer's rectTimeLabel;
    /// UpdateOffer refreshes its text every 0.5 s while the menu is open.
    /// </summary>
    public Text labelOfferTimeLeft;

    public Image imageMessages;
    public AudioClip clipMessage;

    public Image flareImage;
    public Image spinImage;
    public Dialog prefabDialog;

    public Text labelUserName;
    public RankStatus rankStatus;
    public Text labelCoins;
    public Text labelCash;
    public Image imageProfilePicture;
    public CanvasGroup canvasOffersPanel;
    public CanvasGroup canvasHeaderPanel;
    public CanvasGroup canvasHeaderPanelTop;

    /// <summary>
    /// Granted by OnVideoWatched, the callback passed to ShowRewardedVideo.
    /// </summary>
    public GameEngineItemDefinition itemFreeCoinsVideo;

    public RectTransform xpBarFrame;
    public RectTransform xpBarFill;
    /// <summary>
    /// When nonzero, UpdateXP uses this in place of the profile XP; OnTestIncreaseXP seeds and
    /// raises it.
    /// </summary>
    public int forceXPTest;

    /// <summary>
    /// Update eases both canvas groups toward targetAlpha on every frame while shouldFadeIn or
    /// shouldFadeOut is true; the fade and show methods set these.
    /// </summary>
    public bool shouldFadeIn = true;
    public bool shouldEnable = true;
    public bool shouldFadeOut = false;
    public bool shouldDisable = false;
    public float targetAlpha = 1.0f;

    public RectTransform panelCoinOfferAvailable;
    public RectTransform panelSpinAvailable;
    public Text labelSpinAvailable;
    public RectTransform panelShopItemAvailable;
    public RectTransform panelMessageAvailable;

    /// <summary>
    /// If any of these items has availableInSeconds equal to 0, UpdateAvailability shows the coin
    /// offer badge.
    /// </summary>
    public List<GameEngineItemDefinition> itemsCoinOffers;
    public List<GameEngineItemDefinition> itemsSpins;

    public RectTransform panelTournaments;
    public Text labelResetTime;
    public Text labelTournamentName;
    /// <summary>
    /// Cached tournament; the choice from title data in UpdateTournaments only runs while this is
    /// null, so once set it is reused on later calls.
    /// </summary>
    public PlayerAccountTitleDataTournamentConfiguration activeTournament;
    public HorizontalLayoutGroup layoutCoins;
    public HorizontalLayoutGroup layoutCash;

    /// <summary>
    /// GameEngine is initialized before the subscriptions. Three account events share
    /// OnPlayerLogin, so logins, account info updates and currency changes all rebuild the header.
    /// The closing calls set the badges and the offer button at once instead of waiting for an
    /// event. Each += here has a matching -= in OnDestroy; a handler added without its removal
    /// would keep the static event pointing at a destroyed component.
    /// </summary>
    public void Awake() {
        GameEngineSingleton<GameEngine>.Initialize();

        GameEngineInAppPurchase.productPurchasedEvent += this.OnProductPurchased;
        GameEngineAppConfig.appConfigDownloadedEvent += this.OnAppConfigDownloaded;
        GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onVirtualCurrencyChanged += OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onOfferChanged += OnOfferChanged;

        UpdateAvailability();
        OnOfferChanged();
    }

    /// <summary>
    /// ExpireTimeLeft returns whether a countdown applies and writes the text to label; the label
    /// is hidden when it returns false or when the offer sets hideButtonTimer.
    /// </summary>
    public void UpdateOffer() {
        GameEngineOfferItem activeOffer = GameEnginePlayerAccount<PlayerAccount>.Instance.activeOffer;

        if (activeOffer == null) { return; }

        string label;

        if (activeOffer.ExpireTimeLeft(out label) && !activeOffer.hideButtonTimer) {
            labelOfferTimeLeft.gameObject.SetActive(true);
            labelOfferTimeLeft.text = label;
        } else {
            labelOfferTimeLeft.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the offer button when there is no active offer. Otherwise it sets the offer's sprite,
    /// refreshes the timer text through UpdateOffer, then copies anchors, pivot, position and text
    /// color from the offer's rectTimeLabel so each offer can place its own timer.
    /// </summary>
    public void OnOfferChanged() {
        GameEngineOfferItem activeOffer = GameEnginePlayerAccount<PlayerAccount>.Instance.activeOffer;

        if (activeOffer == null) {
            buttonOffer.gameObject.SetActive(false);
            return;
        }

        buttonOffer.gameObject.SetActive(true);
        buttonOffer.GetComponent<Image>().sprite = activeOffer.spriteButtonImage;
        UpdateOffer();

        labelOfferTimeLeft.rectTransform.anchorMin = activeOffer.rectTimeLabel.anchorMin;
        labelOfferTimeLeft.rectTransform.anchorMax = activeOffer.rectTimeLabel.anchorMax;
        labelOfferTimeLeft.rectTransform.pivot = activeOffer.rectTimeLabel.pivot;

        labelOfferTimeLeft.rectTransform.anchoredPosition = activeOffer.rectTimeLabel.position;
        labelOfferTimeLeft.color = activeOffer.rectTimeLabel.colorText;
    }

    public void OnOfferClicked() {
        // Clicks do nothing unless an offer exists and IsEligible(true) accepts it.
        if (GameEngineSingleton<PlayerAccount>.Instance.activeOffer == null) { return; }
        if (!GameEngineSingleton<PlayerAccount>.Instance.activeOffer.IsEligible(true)) { return; }

        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineMenuManager.menuManager.PushMenu(GameEngineMenuManager.menuManager.menuOfferPopup);
        GameEngineMenuManager.menuManager.menuOfferPopup.ShowOffer(GameEngineSingleton<PlayerAccount>.Instance.activeOffer, true);
    }

    /// <summary>
    /// Also handles onAccountInfoUpdated and onVirtualCurrencyChanged, as wired in Awake.
    /// </summary>
    public void OnPlayerLogin() {
        this.UpdateHeader();
    }

    public void OnAppConfigDownloaded() {
        this.UpdateHeader();
    }

    /// <summary>
    /// The profile display name is written first and then replaced by the offline name when no user
    /// is logged in. "N0" formats with group separators and no decimals, so 1234567 becomes
    /// "1,234,567" under a culture that uses commas. SetLayoutHorizontal lets the layout groups fit
    /// the new text widths. Ends by refreshing the XP bar.
    /// </summary>
    public void UpdateUserData() {
        labelUserName.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userDisplayName;

        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn()) {
            labelUserName.text = GameEngineSingleton<PlayerAccount>.Instance.GetOfflineUserDisplayName();
        }

        labelCoins.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins.ToString("N0");
        labelCash.text = GameEngineSingleton<PlayerAccount>.Instance.userProfile.cash.ToString("N0");

        layoutCoins.SetLayoutHorizontal();
        layoutCash.SetLayoutHorizontal();

        this.imageProfilePicture.sprite = GameEngineSingleton<PlayerAccount>.Instance.userProfile.userProfilePicture;
        this.UpdateXP();
    }

    /// <summary>
    /// Maps XP to rank info, shows the rank and sizes the fill bar as a share of the frame width.
    /// </summary>
    public void UpdateXP() {
        int xp = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;

        if (forceXPTest != 0) {
            xp = forceXPTest;
        }

        RankInfo rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo(xp);
        this.rankStatus.SetRank(rankInfo);
        // The layout is rebuilt before the next line reads xpBarFrame's width.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.GetComponent<RectTransform>());

        // Fill width is (frame width - 4) times the rank progress value: a frame 204 wide with a
        // value of 0.5 gives a fill 100 wide.
        xpBarFill.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (xpBarFrame.rect.width - 4.0f) * (float)rankInfo.xpRequiredForNextRankPercent);
    }

    /// <summary>
    /// The first call seeds forceXPTest from the profile XP, then each call adds 25: a profile at
    /// 100 XP shows 125, then 150. UpdateUserData reaches UpdateXP, which reads the forced value.
    /// </summary>
    public void OnTestIncreaseXP() {
        if (forceXPTest == 0) {
            forceXPTest = GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp;
        }

        forceXPTest += 25;

        UpdateUserData();
    }

    public void SetCoinsLabel(int coins) {
        this.labelCoins.text = coins.ToString("N0");
        this.layoutCoins.SetLayoutHorizontal();
    }

    public void SetCashLabel(int cash) {
        this.labelCash.text = cash.ToString("N0");
        this.layoutCash.SetLayoutHorizontal();
    }

    /// <summary>
    /// ShowPanel clears any running fade and sets full alpha. Badges refresh at once and then every
    /// second after a one second delay; tournament and offer timers refresh every 0.5 s. Each
    /// InvokeRepeating call adds its own schedule, and OnMenuClose cancels every schedule under
    /// both names.
    /// </summary>
    public void OnMenuOpen() {
        ShowPanel();
        UpdateAvailability();
        InvokeRepeating(nameof(MenuHeader.UpdateAvailability), 1.0f, 1.0f);
        InvokeRepeating(nameof(MenuHeader.UpdatePeriodically), 0.5f, 0.5f);
        UpdateTournaments();
    }

    public void OnMenuClose() {
        CancelInvoke(nameof(MenuHeader.UpdateAvailability));
        CancelInvoke(nameof(MenuHeader.UpdatePeriodically));
    }

    public void UpdatePeriodically() {
        UpdateTournaments();
        UpdateOffer();
    }

    /// <summary>
    /// Picks the weekly tournament before the daily one, and only one flagged ShowInHeader. While
    /// the reset time lies ahead, the panel shows a countdown: under a day, 3 h 5 min 9 s reads
    /// "03:05:09"; with days it reads like "2d,04:00:00". When title data, the tournament or its
    /// reset time is missing, the panel is hidden. Once the reset time has passed, the panel is
    /// hidden and the title data reset times are recalculated.
    /// </summary>
    public void UpdateTournaments() {
        bool result = true;
        bool update = false;

        PlayerAccount account = GameEnginePlayerAccount<PlayerAccount>.Instance;

        if (activeTournament == null) {
            // Without title data or a tournament section, no tournament can be chosen and the
            // panel stays hidden.
            if (account.titleData == null || account.titleData.Tournaments == null) { 
                result = false;
            } else if (account.titleData.Tournaments.WeeklyTournament.ShowInHeader) {
                activeTournament = account.titleData.Tournaments.WeeklyTournament;
            } else if (account.titleData.Tournaments.DailyTournament.ShowInHeader) {
                activeTournament = account.titleData.Tournaments.DailyTournament;
            }
        }

        if (activeTournament == null) {
            result = false;
        }

        if (result) {
            // A tournament with no reset time cannot show a countdown, so the panel is hidden.
            if (!activeTournament.resetTime.HasValue) { result = false; }
            else {
                // timeLeft is taken before the comparison below, so its Days, Hours, Minutes and
                // Seconds parts are only shown when the result is positive.
                TimeSpan timeLeft = activeTournament.resetTime.Value - DateTime.UtcNow;

                if (activeTournament.resetTime > DateTime.UtcNow) {
                    if (timeLeft.Days == 0) {
                        labelResetTime.text = string.Empty + timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2") + string.Empty;
                    } else {
                        labelResetTime.text = string.Empty + timeLeft.Days.ToString("D1") + "d," + timeLeft.Hours.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2") + string.Empty;
                    }
                } else {
                    // Expired: the countdown text is left as it was, the panel is hidden on this
                    // pass and UpdateResetTimes runs at the end.
                    update = true;
                }

                // The name is written even when the tournament has expired.
                labelTournamentName.text = activeTournament.ShortName;
            }
        }

        if (result && !update) {
            panelTournaments.gameObject.SetActive(true);
        } else {
            panelTournaments.gameObject.SetActive(false);
        }

        if (update) { account.titleData.UpdateResetTimes(); }

    }

    /// <summary>
    /// UpdateUserData runs first, then one of two branches. Offline, the top panel is dimmed to 0.3
    /// alpha, stops taking input, and its offline-mode buttons are disabled and greyed. Logged in
    /// restores full alpha and input, re-enables those buttons in white, and disables the shop
    /// while the tutorial reward is not unlocked. The layout rebuild at the end covers both
    /// branches.
    /// </summary>
    public void UpdateHeader() {
        UpdateUserData();

        if (!GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn()) {
            this.canvasHeaderPanelTop.interactable = false;
            this.canvasHeaderPanelTop.blocksRaycasts = false;
            this.canvasHeaderPanelTop.alpha = 0.3f;

            // ColorBlock is a struct, so this edits a copy and buttonLeaderboards keeps its own
            // colors.
            ColorBlock colorTarget = buttonLeaderboards.colors;
            colorTarget.normalColor = new Color(0.57f, 0.57f, 0.57f, 1.0f);
            colorTarget.disabledColor = new Color(0.57f, 0.57f, 0.57f, 1.0f);

            foreach (Button buttonHeader in buttonsHeaderDisabledOfflineMode) {
                buttonHeader.interactable = false;
                buttonHeader.colors = colorTarget;
            }

            SetCoinsLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CN"));
            SetCashLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CA"));
        } else {
            this.canvasHeaderPanelTop.interactable = true;
            this.canvasHeaderPanelTop.blocksRaycasts = true;
            this.canvasHeaderPanelTop.alpha = 1.0f;
            this.buttonLogo.interactable = true;
            this.buttonOffer.interactable = true;

            ColorBlock colorTarget = buttonLeaderboards.colors;
            colorTarget.normalColor = Color.white;
            colorTarget.disabledColor = Color.white;

            foreach (Button buttonHeader in buttonsHeaderDisabledOfflineMode) {
                buttonHeader.interactable = true;
                buttonHeader.colors = colorTarget;
            }

            // This branch only disables and greys the shop; nothing here turns it back on.
            if (!this.rewardPlayedTutorial.unlockedOrOfflineCacheUnlocked) {
                colorTarget = buttonShop.colors;
                colorTarget.normalColor = new Color(0.57f, 0.57f, 0.57f, 1.0f);
                colorTarget.disabledColor = new Color(0.57f, 0.57f, 0.57f, 1.0f);
                buttonShop.interactable = false;
                buttonShop.colors = colorTarget;
            }

            SetCoinsLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CN"));
            SetCashLabel(GameEngineSingleton<PlayerAccount>.Instance.GetOfflineCurrency("CA"));
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(this.canvasHeaderPanelTop.GetComponent<RectTransform>());
    }

    public void OnMenuOptions() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuOptions);
    }

    /// <summary>
    /// A new dialog instance is created on each click. The title gains the ads clause unless the
    /// app's first install type is PAID. Yes calls OnPurchase, and closing the dialog counts as No.
    /// </summary>
    public void OnNoAdsClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        Dialog dialog = GameObject.Instantiate(this.prefabDialog.gameObject).GetComponent<Dialog>();
        dialog.labelHeader.text = "BECOME A PRO";
        dialog.labelButtonLeft.text = "No";
        dialog.labelButtonRight.text = "Yes";

        dialog.labelTitle.text = "Unlock all rewards immediately";
        if (GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType != GameEngineStorage.InstallType.PAID) {
            dialog.labelTitle.text += " and remove all Ads permanently";  
        }
        dialog.labelText.text = string.Empty;

        dialog.onRightButton = this.OnPurchase;
        dialog.initialSelectedGameObject = dialog.panelButtonRight;
        dialog.onCloseIsLeft = true;

        GameEngineMenuManager.menuManager.PushMenu(dialog);
    }

    /// <summary>
    /// Buys product 0. If the purchase raises productPurchasedEvent, OnProductPurchased refreshes
    /// the header.
    /// </summary>
    public void OnPurchase(Dialog dialog) {
        GameEngineSingleton<GameEngineInAppPurchase>.Instance.PurchaseProduct(0);
    }

    public void OnGameCenterClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuLeaderboard);
    }

    /// <summary>
    /// Removes every handler added in Awake, so the static events stop calling this component after
    /// it is destroyed.
    /// </summary>
    public void OnDestroy() {
        GameEngineInAppPurchase.productPurchasedEvent -= this.OnProductPurchased;
        GameEngineAppConfig.appConfigDownloadedEvent -= this.OnAppConfigDownloaded;
        GameEnginePlayerAccount<PlayerAccount>.onPlayerLogin -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onAccountInfoUpdated -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onVirtualCurrencyChanged -= OnPlayerLogin;
        GameEnginePlayerAccount<PlayerAccount>.onOfferChanged -= OnOfferChanged;
    }

    public void OnProductPurchased(GameEngineInAppPurchaseProductResult result) {
        this.UpdateHeader();
    }

    public void OnPlayerProfileClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuPlayerProfile);
    }

    /// <summary>
    /// The grant happens in OnVideoWatched, which is passed to ShowRewardedVideo as its callback.
    /// </summary>
    public void OnWatchVideo() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(this.OnVideoWatched);
    }

    public void OnVideoWatched() {
        GameEngineSingleton<PlayerAccount>.Instance.GrantItem(itemFreeCoinsVideo);
    }

    public void OnAddCoinsClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CN");
    }

    public void OnAddCashClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CA");
    }

    /// <summary>
    /// Input is cut off at once while the alpha only eases down in Update. Both flags stay set
    /// afterwards, so the easing continues each frame until another fade, ShowPanel or HidePanel
    /// changes them.
    /// </summary>
    public void FadeOutPanel(float alpha = 0.0f) {
        this.shouldFadeOut = true;
        this.shouldFadeIn = false;
        this.targetAlpha = alpha;

        this.canvasOffersPanel.interactable = false;
        this.canvasOffersPanel.blocksRaycasts = false;
        this.canvasHeaderPanel.interactable = false;
        this.canvasHeaderPanel.blocksRaycasts = false;
        this.buttonLogo.interactable = false;
        this.buttonOffer.interactable = false;
    }

    /// <summary>
    /// Both canvas groups jump to alpha 0 and then ease up to alpha in Update; input is enabled
    /// straight away, before they become visible.
    /// </summary>
    public void FadeInPanel(float alpha = 1.0f) {
        this.shouldFadeIn = true;
        this.shouldFadeOut = false;
        this.targetAlpha = alpha;

        this.canvasOffersPanel.blocksRaycasts = true;
        this.canvasOffersPanel.interactable = true;
        this.canvasOffersPanel.alpha = 0.0f;
        this.canvasHeaderPanel.blocksRaycasts = true;
        this.canvasHeaderPanel.interactable = true;
        this.canvasHeaderPanel.alpha = 0.0f;
        this.buttonLogo.interactable = true;
        this.buttonOffer.interactable = true;
    }

    /// <summary>
    /// Shows the panel instantly; clearing both flags stops Update from easing alpha away from 1.
    /// </summary>
    public void ShowPanel() {
        this.shouldFadeIn = false;
        this.shouldFadeOut = false;
        this.targetAlpha = 1.0f;

        this.canvasOffersPanel.blocksRaycasts = true;
        this.canvasOffersPanel.interactable = true;
        this.canvasOffersPanel.alpha = 1.0f;
        this.canvasHeaderPanel.blocksRaycasts = true;
        this.canvasHeaderPanel.interactable = true;
        this.canvasHeaderPanel.alpha = 1.0f;
        this.buttonLogo.interactable = true;
        this.buttonOffer.interactable = true;
    }

    /// <summary>
    /// Hides the panel instantly and blocks input; clearing both flags keeps Update from changing
    /// the alpha afterwards.
    /// </summary>
    public void HidePanel() {
        this.shouldFadeIn = false;
        this.shouldFadeOut = false;
        this.targetAlpha = 0.0f;

        this.canvasOffersPanel.blocksRaycasts = false;
        this.canvasOffersPanel.interactable = false;
        this.canvasOffersPanel.alpha = 0.0f;
        this.canvasHeaderPanel.blocksRaycasts = false;
        this.canvasHeaderPanel.interactable = false;
        this.canvasHeaderPanel.alpha = 0.0f;
        this.buttonLogo.interactable = false;
        this.buttonOffer.interactable = false;
    }

    /// <summary>
    /// Mathf.Lerp with t = deltaTime * 4 covers a share of the remaining gap each frame: at 60 fps
    /// t is about 0.067, so about 6.7% of the gap closes per frame and the alpha nears the target
    /// without a fixed end time. Lerp clamps t, so a frame with t of 1 or more lands on the target.
    /// </summary>
    public void Update() {
        if (this.shouldFadeOut) {
            this.canvasHeaderPanel.alpha = Mathf.Lerp(this.canvasHeaderPanel.alpha, this.targetAlpha, Time.deltaTime * 4.0f);
            this.canvasOffersPanel.alpha = Mathf.Lerp(this.canvasOffersPanel.alpha, this.targetAlpha, Time.deltaTime * 4.0f);
        }

        if (this.shouldFadeIn) {
            this.canvasHeaderPanel.alpha = Mathf.Lerp(this.canvasHeaderPanel.alpha, this.targetAlpha, Time.deltaTime * 4.0f);
            this.canvasOffersPanel.alpha = Mathf.Lerp(this.canvasOffersPanel.alpha, this.targetAlpha, Time.deltaTime * 4.0f);
        }

        this.CheckActivateCoinFlare();
        this.CheckActivateSpinTurn();
    }

    /// <summary>
    /// Random.Range(0, 400) on ints excludes 400, so the flare starts with odds of 1 in 400 per
    /// frame, about once every 6.7 s on average at 60 fps. A flare already playing on layer 0 is
    /// not restarted. Each flare gets a random offset within ±10 horizontally and ±3 vertically and
    /// a speed between 1 and 1.25.
    /// </summary>
    private void CheckActivateCoinFlare() {
        if (this.flareImage != null && Random.Range(0, 400) == 0) {
            Animator animator = this.flareImage.GetComponent<Animator>();

            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("CoinFlareAnimation")) {
                this.flareImage.transform.localPosition = new Vector3(Random.Range(-10.0f, 10.0f), Random.Range(-3.0f, 3.0f), 0.0f);
                animator.speed = Random.Range(1.0f, 1.25f);
                animator.SetTrigger("Flare");
            }
        }
    }

    /// <summary>
    /// Odds of 1 in 1500 per frame, about once every 25 s at 60 fps. The trigger is skipped while
    /// SpinAnimation is already playing.
    /// </summary>
    private void CheckActivateSpinTurn() {
        if (this.spinImage != null && Random.Range(0, 1500) == 0) {
            Animator animator = this.spinImage.GetComponent<Animator>();

            if (!animator.GetCurrentAnimatorStateInfo(0).IsName("SpinAnimation")) {
                animator.SetTrigger("Spin");
            }
        }
    }

    public void OnFriendsClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuFriends);
    }

    public void OnWheelClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuWheel);
    }

    public void OnCoinOfferClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems);
        GameEngineMenuManager.menuManager.menuItems.ShowCurrency("CN");
    }

    /// <summary>
    /// All four badges are hidden first, so they stay off while offline and a condition that ends
    /// clears its badge on the next pass. The spin badge shows free plus purchased spins: 2 free
    /// and 1 purchased reads "3".
    /// </summary>
    public void UpdateAvailability() {
        panelShopItemAvailable.gameObject.SetActive(false);
        panelCoinOfferAvailable.gameObject.SetActive(false);
        panelSpinAvailable.gameObject.SetActive(false);
        panelMessageAvailable.gameObject.SetActive(false);

        if (GameEnginePlayerAccount<PlayerAccount>.Instance.IsUserLoggedIn()) {
            foreach (GameEngineItemDefinition itemCoinOffer in itemsCoinOffers) {
                if (itemCoinOffer.availableInSeconds == 0) {
                    panelCoinOfferAvailable.gameObject.SetActive(true);
                }
            }

            int spinsFree, spinsPurchased;
            if (GameEnginePlayerAccount<PlayerAccount>.Instance.SpinCanSpin(out spinsFree, out spinsPurchased)) {
                panelSpinAvailable.gameObject.SetActive(true);
                labelSpinAvailable.text = string.Empty + (spinsFree + spinsPurchased);
            }

            if (GameEnginePlayerAccount<PlayerAccount>.Instance.HasUnreadMessageCenterNotifications()) {
                panelMessageAvailable.gameObject.SetActive(true);
            }

            if (GameEnginePlayerAccount<PlayerAccount>.Instance.CanPurchaseAnyItemWithCashVirtualCurrency()) {
                panelShopItemAvailable.gameObject.SetActive(true);
            }
        }
    }

    public void OnShopClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuItems);
        GameEngineMenuManager.menuManager.menuItems.ShowCategories();
    }

    public void OnHomeClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuMain);
    }

    public void OnMessageClicked() {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineMenuManager.menuManager.ShowMenu(GameEngineMenuManager.menuManager.menuMessageCenter);
    }

    public void AnimateAddMessageCenter() {
        imageMessages.GetComponent<Animator>().SetTrigger("ScaleUp");
        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(clipMessage);
    }

    /// <summary>
    /// Unity calls Start after Awake, so this runs after the first badge and offer setup. It hides
    /// the friends, shop, messages, wheel, leaderboard and coin buttons and the user panel. The
    /// coin and cash panels stay visible but are no longer clickable, and the last child of their
    /// inner "Panel" is hidden. Later header updates change buttonShop.interactable but do not
    /// reactivate its GameObject.
    /// </summary>
    void Start() {
        if (this.buttonFriends != null) {
            this.buttonFriends.gameObject.SetActive(false);
        }

        if (this.buttonShop != null) {
            this.buttonShop.gameObject.SetActive(false);
        }

        if (this.buttonMessages != null) {
            this.buttonMessages.gameObject.SetActive(false);
        }

        if (this.buttonWheel != null) {
            this.buttonWheel.gameObject.SetActive(false);
        }

        if (this.buttonLeaderboards != null) {
            this.buttonLeaderboards.gameObject.SetActive(false);
        }

        // Looked up by name, and skipped when not found. A found panel needs a Button component,
        // or the next line throws.
        Transform panelCoins = this.transform.FindDescendant("PanelCoins");

        if (panelCoins != null) {
            panelCoins.GetComponent<Button>().interactable = false;

            Transform panel = panelCoins.Find("Panel");

            if (panel != null) {
                // Takes the child at index childCount - 1, so "Panel" needs at least one child or
                // GetChild throws.
                panel.GetChild(panel.childCount - 1).gameObject.SetActive(false);
            }
        }

        Transform panelCash = this.transform.FindDescendant("PanelCash");

        if (panelCash != null) {
            panelCash.GetComponent<Button>().interactable = false;

            Transform panel = panelCash.Find("Panel");

            if (panel != null) {
                panel.GetChild(panel.childCount - 1).gameObject.SetActive(false);
            }
        }

        Transform userPanel = this.transform.FindDescendant("PanelUser (1)");

        if (userPanel != null) {
            userPanel.gameObject.SetActive(false);
        }

        if (this.buttonCoins != null) {
            this.buttonCoins.gameObject.SetActive(false);
        }
    }
}

// The scene builders of the start (the tests build their scenes with them too): the game's root objects of the menu
// scene and of the level scenes, wired as the Unity scenes wire them. Art is left to the engine's blank placeholders;
// only what the scripts look up is set: named children, prefabs, widgets, references between the game's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    public const string MenuScene = "Menu";

    static RuntimeAnimatorController menuController;
    static readonly List<Component> prefabs = new List<Component>();

    /// <summary>Registers the menu scene and each level's scene (LevelDefinition.sceneName of the game profile's levels).</summary>
    public static void RegisterAll()
    {
        EngineHost.RegisterScene(MenuScene, BuildMenu);
        foreach (LevelDefinition level in Profile().levelDefinitions)
            EngineHost.RegisterScene(level.sceneName, BuildLevel);
    }

    // The game profile's data (its definitions are the instances the live profile and the item system hold).
    static GameProfile Profile() { return Resources.Load<GameProfile>("GameProfile"); }

    static GameEngineItemDefinition Item(string id)
    {
        GameProfile p = Profile();
        return p.inappDefinitions.Concat(p.rewardDefinitions).First(i => i.itemID == id);
    }

    #region Helpers

    // A UI object (RectTransform) under parent with the given components.
    static Transform Ui(Component parent, string name, params Type[] types)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (Type t in types) go.AddComponent(t);
        return go.transform;
    }

    static T Ui<T>(Component parent, string name = null) where T : Component
    {
        return Ui(parent, name ?? typeof(T).Name, typeof(T)).GetComponent<T>();
    }

    // Children with a Text, for the labels the scripts find by name.
    static void Texts(Component parent, params string[] names)
    {
        foreach (string name in names) Ui<Text>(parent, name);
    }

    // A menu: RectTransform, CanvasGroup, an Animator running the menu controller, and the other components it is given.
    static T Menu<T>(Component parent, string name = null, params Type[] types) where T : Component
    {
        GameObject go = Ui(parent, name ?? typeof(T).Name, new[] { typeof(CanvasGroup), typeof(Animator) }.Concat(types).ToArray()).gameObject;
        go.GetComponent<Animator>().runtimeAnimatorController = menuController;
        return go.AddComponent<T>();
    }

    // A prefab (not live): a UI object with the component, as a menu (CanvasGroup, Animator) if asked, with labels.
    static T Prefab<T>(bool menu = false, params string[] texts) where T : Component
    {
        GameObject go = EngineHost.CreatePrefab(typeof(T).Name);
        go.AddComponent<RectTransform>();
        if (menu) { go.AddComponent<CanvasGroup>(); go.AddComponent<Animator>().runtimeAnimatorController = menuController; }
        T c = go.AddComponent<T>();
        Texts(c, texts);
        prefabs.Add(c);
        return c;
    }

    // The buttons of a shop node (Button<name>), set to its fields button<name>.
    static GameEngineShopItemPurchasableButton[] ShopButtons(GameEngineShopItem node, params string[] names)
    {
        return names.Select(n =>
        {
            GameEngineShopItemPurchasableButton b = Ui(node, "Button" + n, typeof(Image), typeof(Button), typeof(CanvasGroup)).gameObject.AddComponent<GameEngineShopItemPurchasableButton>();
            node.GetType().GetField("button" + n).SetValue(node, b);
            return b;
        }).ToArray();
    }

    // A button as the scenes make them: Image, Button, focus, a label.
    static void Focusable(Component go)
    {
        go.gameObject.AddComponent<Image>();
        go.gameObject.AddComponent<Button>();
        go.gameObject.AddComponent<GameEngineFocusable>();
        Ui<Text>(go, "Text");
    }

    static RuntimeAnimatorController MenuController()
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController("Menu");
        c.AddState("Idle", 0f);
        c.AddState("Open", 0.25f).When("IsOpen", true).AddBehaviour<GameEngineMenuAnimationBehaviourOpen>();
        c.AddState("Closed", 0.25f).When("IsOpen", false).Then("Idle").AddBehaviour<GameEngineMenuAnimationBehaviourClose>();
        return c;
    }

    // A ScrollRect with its viewport and content.
    static ScrollRect Scroll(Transform go)
    {
        ScrollRect s = go.gameObject.AddComponent<ScrollRect>();
        s.viewport = (RectTransform)Ui(go, "Viewport");
        s.content = (RectTransform)Ui(s.viewport, "Content");
        return s;
    }

    // The widgets a scene gives its scripts' empty references to (a child holding the widget, as the scene's own).
    static readonly Type[] widgets = { typeof(Button), typeof(ScrollRect), typeof(GameEngineScrollView), typeof(GameEngineSnapScrollView),
        typeof(RankStatus), typeof(GameEnginePlayerAccountCurrencyLabelRepresentation), typeof(CoinMover), typeof(GameEngineFocusable),
        typeof(PanelProfile), typeof(PlayerMatchPreviewNode), typeof(PanelLeaderboard), typeof(LeaderboardEntry),
        typeof(PanelEventCollections), typeof(PanelEventInfo), typeof(PanelEventCollectionInfo), typeof(PlayerInfo), typeof(SpeechBubble),
        typeof(PanelConfigure) };

    static readonly Dictionary<string, string> aliases = new Dictionary<string, string> {
        { "menuWheel", "MenuWheelFortune" }, { "menuGameModeSelect", "MenuGameMode" }, { "menuLogin", "MenuLoginZendator" },
        { "menuProfilePopup", "MenuPlayerProfilePopup" } };

    // Fills the empty references of the scripts under roots (and of the prefabs): widgets get a child holding one
    // (scroll views with their ScrollRect and focus, a ScrollRect beside a scroll view is that view's, buttons and focusables as
    // Focusable makes them); menus, the menu manager, the header and the background are the scene's one object of that
    // type, or else the menu named after the field (menuMain: MenuMain); prefab* fields get the prefab of their type.
    static void Wire(params Component[] roots)
    {
        Component[] all = roots.Concat(prefabs).ToArray();
        for (bool added = true; added; )
        {
            added = false;
            foreach (MonoBehaviour c in all.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToArray())
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).OrderBy(f => f.FieldType == typeof(ScrollRect)))
                {
                    Type t = f.FieldType;
                    if (!widgets.Contains(t) || (UnityEngine.Object)f.GetValue(c) != null || f.Name.StartsWith("prefab")) continue;
                    FieldInfo view = c.GetType().GetField(f.Name.Replace("scrollRect", "scrollView"));
                    Component w = t == typeof(ScrollRect) && view != null && view.GetValue(c) != null ? ((Component)view.GetValue(c)).GetComponent<ScrollRect>() : null;
                    if (w == null)
                    {
                        Transform go = Ui(c, f.Name);
                        if (t == typeof(ScrollRect) || t.Name.EndsWith("ScrollView")) Scroll(go).gameObject.AddComponent<Selectable>().gameObject.AddComponent<GameEngineFocusable>();
                        if (t == typeof(Button) || t == typeof(GameEngineFocusable)) Focusable(go);
                        w = go.GetComponent(t) ?? go.gameObject.AddComponent(t);
                    }
                    f.SetValue(c, w);
                    added = true;
                }
        }
        List<MonoBehaviour> live = roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
        foreach (MonoBehaviour c in all.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)))
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                Type t = f.FieldType;
                if (!typeof(Component).IsAssignableFrom(t) || (UnityEngine.Object)f.GetValue(c) != null) continue;
                Component match = null;
                if (f.Name.StartsWith("prefab"))
                    match = prefabs.FirstOrDefault(p => p.GetType() == t);
                else if (!prefabs.Any(p => c.transform.IsChildOf(p.transform)) && f.Name != "previousMenu" && (typeof(GameEngineMenu).IsAssignableFrom(t)
                    || t == typeof(GameEngineMenuManager) || t == typeof(MenuManager) || t == typeof(MenuHeader) || t == typeof(Background)))
                {
                    string name;
                    if (!aliases.TryGetValue(f.Name, out name)) name = char.ToUpper(f.Name[0]) + f.Name.Substring(1);
                    List<MonoBehaviour> found = live.Where(o => t.IsInstanceOfType(o)).ToList();
                    match = found.Count == 1 ? found[0] : found.FirstOrDefault(o => o.GetType().Name == name);
                }
                if (match != null) f.SetValue(c, match);
            }
        prefabs.Clear();
    }

    #endregion

    #region Menu scene

    static void BuildMenu(string scene)
    {
        menuController = MenuController();
        GameProfile profile = Profile();
        Ui<EventSystem>(null, "EventSystem");
        Background background = Ui<Background>(null, "Background");
        Canvas canvas = Ui<Canvas>(null, "Canvas");
        MenuManager manager = new GameObject("MenuManager").AddComponent<MenuManager>();
        manager.rewardItemQuickgame = Item("video_coins");

        Prefab<Dialog>(true);
        Prefab<FriendEntry>();
        Focusable(Prefab<LeaderboardEntry>());
        Prefab<HistoryEntry>();
        Prefab<NewsEntry>();
        GameEngineNewsfeedMenu newsfeedMenu = Prefab<GameEngineNewsfeedMenu>(true);
        Prefab<PanelEventNode>().itemFreeCoinsVideo = Item("video_coins");
        Focusable(Prefab<EventCollectionButton>());
        Prefab<EventPrizeMoney>();
        Prefab<PanelLevelNode>(false, "LabelFeeHeader");
        foreach (GameEngineRewardPopupNode node in new GameEngineRewardPopupNode[] { Prefab<GameEngineRewardPopupNode>(), Prefab<GameEngineRewardPopupNodeCurrency>() })
            node.gameObject.AddComponent<Animator>();

        // The shop's item nodes: offers (video, like, rate, link, grant) and purchasable items.
        GameEngineShopItemOffer offerNode = Prefab<GameEngineShopItemOffer>();
        offerNode.buttons = ShopButtons(offerNode, "Video", "LikeFacebook", "Twitter", "Rate", "LinkFacebook", "Grantable");
        GameEngineShopItemPurchasable itemNode = Prefab<ShopItemPurchasable>();
        itemNode.buttons = ShopButtons(itemNode, "Purchase", "Consumable", "Own");
        itemNode.panelAttributes = (RectTransform)Ui(itemNode, "PanelAttributes");
        itemNode.panelAttributePrefab = Prefab<GameEngineShopItemPanelAttribute>();
        GameEngineItemDefinition.ItemType[] offerTypes = { GameEngineItemDefinition.ItemType.VideoWatch, GameEngineItemDefinition.ItemType.FacebookLike,
            GameEngineItemDefinition.ItemType.TwitterLike, GameEngineItemDefinition.ItemType.RateApp, GameEngineItemDefinition.ItemType.FacebookAccount,
            GameEngineItemDefinition.ItemType.Grantable, GameEngineItemDefinition.ItemType.RechargeGrantable };
        offerNode.gameObject.AddComponent<CanvasGroup>();
        itemNode.gameObject.AddComponent<CanvasGroup>();
        foreach (GameEngineItemDefinition item in profile.inappDefinitions.Concat(profile.rewardDefinitions).Concat(profile.trickDefinitions)
            .Concat(profile.skateboardDefinitions).Concat(profile.chatPackDefinitions).Concat(profile.characterDefinitions))
            item.prefabNodeItem = offerTypes.Contains(item.itemType) ? (GameEngineShopItem)offerNode : itemNode;

        MenuHeader header = Ui<MenuHeader>(canvas);
        header.rewardPlayedTutorial = Item("reward_played_tutorial");
        header.itemFreeCoinsVideo = Item("video_coins");
        header.itemsCoinOffers = new List<GameEngineItemDefinition> { header.itemFreeCoinsVideo };
        header.itemsSpins = new List<GameEngineItemDefinition> { Item("com.zendator.ssp.spin") };
        header.flareImage = Ui(header, "Flare", typeof(Image), typeof(Animator)).GetComponent<Image>();
        header.spinImage = Ui(header, "Spin", typeof(Image), typeof(Animator)).GetComponent<Image>();
        header.imageMessages = Ui(header, "Messages", typeof(Image), typeof(Animator)).GetComponent<Image>();
        foreach (string panel in new[] { "PanelCoins", "PanelCash" })
            Ui(Ui(Ui(header, panel, typeof(Button)), "Panel"), "Plus");

        MenuMain main = Menu<MenuMain>(canvas);
        main.buttonMoreGames = Ui<Button>(main, "ButtonMoreGames");
        Texts(main.buttonMoreGames, "Label");
        manager.intialMenu = main;

        MenuGameMode gameMode = Menu<MenuGameMode>(canvas);
        gameMode.rewardPlayedTutorial = header.rewardPlayedTutorial;
        gameMode.rewardOpenedRewardsMenu = Item("reward_opened_rewards_menu");
        MenuGameModeFreeRide freeRide = Menu<MenuGameModeFreeRide>(canvas);
        MenuOnlineChallenges online = Menu<MenuOnlineChallenges>(canvas);
        // The collection buttons are the content of their scroll view (PanelEventCollections.Awake empties its children).
        ScrollRect collections = Scroll(Ui(online, "ScrollViewCollections"));
        online.panelEventCollections = collections.content.gameObject.AddComponent<PanelEventCollections>();
        online.panelEventCollections.scrollView = collections.gameObject.AddComponent<GameEngineScrollView>();
        MenuShop shop = Menu<MenuShop>(canvas);
        MenuButtonGameModeTutorial tutorial = Ui<MenuButtonGameModeTutorial>(gameMode, "NodeTutorial");
        tutorial.levelDefinitionTutorial = profile.levelDefinitions.First(l => l.levelName == "Tutorial");
        gameMode.menuButtonGameModes = new MenuButtonGameMode[] { tutorial, Ui<MenuButtonGameModeQuickGame>(gameMode, "NodeFreeRide"),
            Ui<MenuButtonGameModeOnline>(gameMode, "NodeMultiplayer"), Ui<MenuButtonGameModeFreeCoins>(gameMode, "NodeFreeCoins"),
            Ui<MenuButtonGameModeReward>(gameMode, "NodeShop") };
        Menu[] opens = { null, freeRide, online, null, shop };
        // A locked tile fades (free ride hides); the three game modes take a promotion badge (the server's GameMode key).
        string[] badges = { "Tutorial", "FreeRide", "Online" };
        for (int i = 0; i < opens.Length; i++)
        {
            MenuButtonGameMode node = gameMode.menuButtonGameModes[i];
            node.gameObject.AddComponent<Button>();
            node.gameObject.AddComponent<CanvasGroup>();
            node.menuToOpen = opens[i];
            node.hideIfLocked = i == 1;
            node.disableIfLocked = i != 1;
            Texts(node, "LabelTitle");
            if (i >= badges.Length) continue;
            node.promotionBadge = Ui<GameModeBadge>(node);
            node.promotionBadge.id = badges[i];
            node.promotionBadge.labelText = Ui<Text>(node.promotionBadge, "Label");
        }
        Texts(gameMode.menuButtonGameModes[3], "LabelFreeCoins", "FreeCoins");
        ((MenuButtonGameModeQuickGame)gameMode.menuButtonGameModes[1]).labelHeader = gameMode.menuButtonGameModes[1].transform.Find("LabelTitle").GetComponent<Text>();

        ScrollRect levels = Scroll(Ui(freeRide, "ScrollViewLevels"));
        freeRide.scrollViewLevels = levels.gameObject.AddComponent<GameEngineSnapScrollView>();
        freeRide.panelLevelNodes = levels.content;
        freeRide.labelHeader = Ui<Text>(freeRide, "LabelHeader");
        Texts(freeRide.labelHeader, "LabelSelectJump");

        shop.shopCategoryOverview = Ui<ShopCategoryOverview>(shop);
        string[][] categories = { new[] { "Items", "Skateboard,Trick,Chat", "ITEMS" }, new[] { "Coins", "Coins", "COINS" }, new[] { "Cash", "Cash", "CASH" } };
        shop.shopCategoryOverview.shopCategoryNodes = categories.Select(c =>
        {
            ShopCategoryNode node = Ui(shop.shopCategoryOverview, "Node" + c[0], typeof(Button), typeof(CanvasGroup)).gameObject.AddComponent<ShopCategoryNode>();
            node.storeID = c[0];
            node.categories = c[1];
            node.headerText = c[2];
            // Coins and Cash share the currency panel (the one MenuShop wires).
            if (c[0] == "Cash") { node.shopPanel = shop.shopPanelCurrency; return node; }
            Transform panel = Ui(shop, c[0] == "Coins" ? "ShopPanelCurrency" : "ShopPanel" + c[0]);
            node.shopPanel = Scroll(Ui(Ui(panel, "Panel"), "Scroll View", typeof(VerticalLayoutGroup))).gameObject.AddComponent<GameEngineShopPanel>();
            node.shopPanel.scrollView = node.shopPanel.gameObject.AddComponent<GameEngineScrollView>();
            node.shopPanel.scrollRect = node.shopPanel.GetComponent<ScrollRect>();
            node.shopPanel.scrollRect.content.gameObject.AddComponent<VerticalLayoutGroup>();
            if (c[0] == "Coins") shop.shopPanelCurrency = node.shopPanel;
            return node;
        }).ToArray();
        shop.showPanelItems = shop.shopCategoryOverview.shopCategoryNodes[0].shopPanel;

        MenuWheelFortune wheelMenu = Menu<MenuWheelFortune>(canvas);
        wheelMenu.itemPurchasePremiumSpin = Item("com.zendator.ssp.spin");
        WheelOfFortune wheel = wheelMenu.wheelOfFurtune = Ui<WheelOfFortune>(wheelMenu);
        wheel.wheel = Ui(wheel, "Wheel").gameObject;
        // 12 pies of 30 degrees (WheelOfFortune's kPieAngle), pie i reaching the stick (top) after the wheel turns i pies clockwise.
        wheel.wheelPies = Enumerable.Range(0, 12).Select(i =>
        {
            WheelPie pie = Ui<WheelPie>(wheel.wheel.transform, "Pie" + i);
            pie.imageKnob = Ui<Image>(pie, "Knob");
            pie.imageKnob.transform.localPosition = new Vector3(-Mathf.Sin(i * Mathf.PI / 6) * 100, Mathf.Cos(i * Mathf.PI / 6) * 100, 0);
            return pie;
        }).ToArray();
        wheel.stick = Ui(wheel, "Stick").gameObject;
        wheel.stick.transform.localPosition = new Vector3(0, 120, 0);

        MenuOptions options = Menu<MenuOptions>(canvas);
        Texts(options, "LabelGameSettings", "LabelSelectTeams", "ButtonBack", "GraphicsQuality", "Sound");
        options.colorActiveSettingsButton = Color.white;
        options.colorInactiveSettingsButton = Color.grey;

        GameEngineMenuOfferPopup offer = Menu<MenuOfferPopup>(canvas);
        offer.panelTime = (RectTransform)Ui(offer, "PanelTime", typeof(Image));
        offer.panelButton = (RectTransform)Ui(offer, "PanelButton", typeof(Image));

        GameEngineMoreGamesMenu moreGames = main.menuMoreGames = Menu<GameEngineMoreGamesMenu>(canvas, null, typeof(AudioSource));
        moreGames.scrollRect = Scroll(Ui(moreGames, "ScrollView"));
        moreGames.scrollRect.gameObject.AddComponent<GameEngineSnapScrollView>();
        moreGames.entriesList = moreGames.scrollRect.content;
        Ui<GameEngineMoreGamesEntry>(moreGames.entriesList, "Entry");
        moreGames.prefabGameEngineMoreGames = Resources.Load<GameEngineMoreGames>("GameEngineMoreGames");

        MenuMatch match = Menu<MenuMatch>(canvas);
        match.rankDefinition = profile.rankDefinition;
        match.searchPics = new[] { new Sprite(), new Sprite(), new Sprite() };
        MenuMatchResult matchResult = Menu<MenuMatchResult>(canvas);
        matchResult.itemCoinDoubler = Item("coin_doubler");
        Menu<MenuFriends>(canvas);
        Menu<MenuLeaderboard>(canvas);
        Menu<MenuPlayerProfile>(canvas);
        Menu<MenuPlayerProfilePopup>(canvas);
        Menu<MenuLoginZendator>(canvas);
        Menu<MenuNotificationPopup>(canvas);
        Menu<MenuRewardPopup>(canvas);
        Menu<MenuMessageCenter>(canvas);
        Menu<MenuChallengeRequest>(canvas);
        main.backToMenus = new Menu[] { gameMode, freeRide, online, canvas.GetComponentInChildren<MenuMatchResult>(true) };

        online.panelFriends = (RectTransform)Ui(online, "PanelFriends");
        online.panelHistory = (RectTransform)Ui(online, "PanelHistory");
        Wire(background, canvas, manager);
        // The online menu's views (one shown at a time in place of the event select) and the buttons that open them.
        online.panelViews = new[] { online.panelFriends, online.panelHistory, (RectTransform)online.panelEventInfo.transform,
            (RectTransform)online.panelEventCollectionInfo.transform, (RectTransform)online.panelLeaderboard.transform };
        online.buttonViews = new[] { online.buttonFriends, online.buttonHistory, online.buttonLeaderboard };
        // Each menu's location is its name; the popups keep the location of the menu they show over.
        foreach (GameEngineMenu menu in canvas.GetComponentsInChildren<GameEngineMenu>(true)) menu.location = menu.name;
        foreach (string popup in new[] { "MenuNotificationPopup", "MenuOfferPopup", "MenuRewardPopup", "MenuChallengeRequest", "MenuPlayerProfilePopup" })
        {
            canvas.transform.Find(popup).GetComponent<GameEngineMenu>().menuHeader = null;
            canvas.transform.Find(popup).GetComponent<GameEngineMenu>().location = null;
        }
        // The popups that show by themselves on the menus that turn notifications on: every kind, but the wheel (it replaces
        // the menu) not over the online events, the search or the result, and no challenge over the search (accepting it
        // leaves the search in its room).
        GameEnginePlayerAccountNotification.NotificationType all = (GameEnginePlayerAccountNotification.NotificationType)63,
            noWheel = all & ~GameEnginePlayerAccountNotification.NotificationType.Wheel;
        main.notificationsAllowed = gameMode.notificationsAllowed = freeRide.notificationsAllowed = all;
        online.notificationsAllowed = matchResult.notificationsAllowed = noWheel;
        match.notificationsAllowed = noWheel & ~GameEnginePlayerAccountNotification.NotificationType.Challenge;
        foreach (PanelProfile p in canvas.GetComponentsInChildren<PanelProfile>(true)) p.countryFlags = profile.countryFlags;
        // The newsfeed's menu prefab, set on the [Prefab] GameEngineNewsfeed as its prefab carries it (made last: it wakes after the menus).
        GameEngineSingleton<GameEngineNewsfeed>.Instance.gameEngineNewsFeedMenuPrefab = newsfeedMenu.gameObject;
    }

    #endregion

    #region Level scene

    // A level: Global (with its pause button), the game synchronizer, Game, the joypad and the replay recorder, the HUD
    // with the in-game menus, and the course: ground, start positions, a rail, a ramp to capture, a multiplier and a
    // tutorial trigger. The skaters are the Resources prefab PlayerSkater (Game.Start makes the local one, Photon the opponent).
    static void BuildLevel(string scene)
    {
        menuController = MenuController();
        Global global = new GameObject("Global").AddComponent<Global>();
        Ui<Button>(global, "PauseButtonLarge");
        global.gameSynchronizer = new GameObject("GameSynchronizer", typeof(PhotonView)).AddComponent<GameSynchronizer>();
        Game game = global.game = new GameObject("Game").AddComponent<Game>();
        game.tutorialTitle = "TUTORIAL";
        game.tutorialTexts = new List<string> { "Steer with the left stick.", "Push the jump button to ollie.", "Swipe the right stick in the air for tricks." };
        game.tutorialTriggerTexts = new List<string> { "Jump onto the rail to grind it." };
        Joypad joypad = new GameObject("Joypad").AddComponent<Joypad>();
        new GameObject("Recorder").AddComponent<Recorder>();
        Canvas canvas = Ui<Canvas>(null, "Canvas");
        // The joypad's on-screen sticks (bottom left, bottom right, 100 wide), the knobs inside.
        joypad.canvas = canvas;
        joypad.joyBack = Ui(canvas, "JoyBack").gameObject;
        joypad.joyBack.transform.position = new Vector3(150, 150, 0);
        joypad.joyFront = Ui(joypad.joyBack.transform, "JoyFront").gameObject;
        joypad.joyBackR = Ui(canvas, "JoyBackR").gameObject;
        joypad.joyBackR.transform.position = new Vector3(Screen.width - 150, 150, 0);
        joypad.joyBackRButton3 = Ui(canvas, "JoyBackRButton3").gameObject;
        joypad.joyFrontR = Ui(joypad.joyBackR.transform, "JoyFrontR").gameObject;
        HUD hud = global.hud = Ui<HUD>(canvas);
        hud.playerInfoLocal = hud.playerInfoLeft = Ui<PlayerInfo>(hud, "PlayerInfoLeft");
        hud.playerInfoOpponent = hud.playerInfoRight = Ui<PlayerInfo>(hud, "PlayerInfoRight");
        // The reward bubble's sound and show animation: fully visible after half a second (its sound plays), gone after three.
        hud.rewardBubblePrefab = Prefab<RewardBubble>();
        hud.rewardBubblePrefab.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("RewardBubble", 44100, 1, 44100, false);
        RuntimeAnimatorController bubble = new RuntimeAnimatorController("RewardBubble");
        bubble.AddState("Show", 3f).Event(0.5f, "OnFullyVisible").Event(3f, "OnAnimationDone");
        hud.rewardBubblePrefab.gameObject.AddComponent<Animator>().runtimeAnimatorController = bubble;
        // The quick-chat rows are buttons; rows and headers take part in focus navigation (HUD.OnTauntClicked).
        Focusable(Prefab<ChatMessage>());
        Prefab<ChatMessageHeader>().gameObject.AddComponent<GameEngineFocusable>();
        DialogTutor dialog = Prefab<DialogTutor>(true);
        dialog.contentRect = (RectTransform)Ui(dialog, "Content");
        for (int i = 0; i < 3; i++) Ui<TutorialText>(dialog.contentRect, "Line" + i);
        Menu<MenuPrepare>(canvas);
        Menu<MenuPause>(canvas);
        Menu<MenuSummary>(canvas);
        Menu<MenuSummaryMultiplayer>(canvas);
        Menu<MenuRecord>(canvas);
        Menu<MenuPlayerProfilePopup>(canvas);
        // The level's menus open while the game is paused (timeScale 0), so they animate on unscaled time.
        foreach (Animator menu in canvas.GetComponentsInChildren<Animator>(true)) menu.updateMode = AnimatorUpdateMode.UnscaledTime;
        MenuManager manager = new GameObject("MenuManager").AddComponent<MenuManager>();
        Wire(manager, global, canvas);
        foreach (PanelProfile p in canvas.GetComponentsInChildren<PanelProfile>(true)) p.countryFlags = Profile().countryFlags;

        Solid("Ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), "Ground", false);
        for (int i = 0; i < 2; i++)
        {
            GameObject start = new GameObject("StartPosition" + (i + 1), typeof(MeshRenderer));
            start.transform.position = new Vector3(0, 0.3f, 10 * i);
            new GameObject("Marker", typeof(MeshRenderer)).transform.SetParent(start.transform, false);
            start.AddComponent<StartPosition>().secondPlayer = i == 1;
        }
        RailController rail = new GameObject("Rail").AddComponent<RailController>();
        foreach (float x in new[] { 20f, 40f })
        {
            GameObject point = new GameObject("RailPoint", typeof(RailPoint));
            point.transform.SetParent(rail.transform, false);
            point.transform.position = new Vector3(x, 0.15f, -0.2f);
        }
        DominationData ramp = new GameObject("Ramp1").AddComponent<DominationData>();
        ramp.scoreShield = new GameObject("ScoreShield").AddComponent<ScoreShield>();
        ramp.scoreShield.transform.SetParent(ramp.transform, false);
        Solid("RampTrigger", new Vector3(60, 0.5f, 0), new Vector3(4, 1, 4), "DominationTrigger", true).SetParent(ramp.transform, true);
        Solid("Multiplier", new Vector3(10, 0.5f, 0), Vector3.one, "Multiplier", true).gameObject.AddComponent<Multiplier>();
        Solid("TutorialTrigger", new Vector3(15, 0.5f, 0), new Vector3(1, 1, 4), "TutorialTrigger0", true);
    }

    // A box collider of the course, its kind told by its material's name (as the level's physic materials are named).
    static Transform Solid(string name, Vector3 position, Vector3 size, string material, bool trigger)
    {
        BoxCollider box = new GameObject(name).AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        box.isTrigger = trigger;
        box.material = new PhysicMaterial(material);
        return box.transform;
    }

    #endregion
}

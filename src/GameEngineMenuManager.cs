/*
 * Keeps track of which GameEngineMenu is on screen in a Unity scene, exposes itself through a
 * static reference, and loads new scenes behind a loading canvas. Two ways of navigating share the
 * CurrentMenu field. ShowMenu swaps one menu for another and links the new menu to the old one
 * through previousMenu, so BackMenu can walk back along that chain. PushMenu and PopMenu instead
 * keep covered menus on a stack and leave them open but non-interactive until they are popped.
 * Opening can be delayed through Invoke, and every frame Update puts back a controller selection
 * when nothing active is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.SceneManagement;

/*
=============================================
多菜单管理类
=============================================
*/
public class GameEngineMenuManager : MonoBehaviour
{
    [Header("Menu Handling")]
    public bool isMainMenu; // whether this is the main menu of the scene

    /// <summary>
    /// Shared by ShowMenu, PushMenu, PopMenu, BackMenu and DelayedOpenMenu; null means no menu is
    /// showing.
    /// </summary>
    public GameEngineMenu CurrentMenu; // current menu
    public GameEngineMenu intialMenu; // initial menu
    /// <summary>
    /// Passed to ShowMenu as the override delay, so -1 falls back to the initial menu's own
    /// openDelayTime and 0 opens it at once.
    /// </summary>
    public float initalMenuOpenDelayTime; // time delay on openning the initial menu
    /// <summary>
    /// Rewritten at the end of every Update, so it holds the object that was selected on the
    /// previous frame.
    /// </summary>
    public GameObject lastSelectedGameObject;

    [Header("Game Loading")]
    public GameObject canvasLoading;

    // menu popups and modals
    [Header("Common Menus")]
    public MenuNotificationPopup menuNotificationPopup;      // 通知弹框
    public MenuOfferPopup menuOfferPopup;                    // 优惠弹框
    public MenuRewardPopup menuRewardPopup;                  // 奖励弹框
    public Menu menuOptions;                                // 选项菜单
    public Menu menuPlayerProfile;                        //用户名框
    public Menu menuLeaderboard;                          //排行榜
    public Menu menuFriends;                              //好友
    public Menu menuWheel;
    public MenuShop menuItems;                            //商店
    public Menu menuMain;                           //主页
    public MenuMessageCenter menuMessageCenter;              // 消息弹框
    public MenuChallengeRequest menuChallengeRequest;        // 挑战请求
    public MenuLoginZendator menuLoginZendator;          // 登录


    /// <summary>
    /// The scene load started by LoadLevel; held so activation can be switched on once loading
    /// reaches 0.9.
    /// </summary>
    private AsyncOperation async;

    // private variables
    private GameEngineMenu caller;// reference of the menu who opens the game scene 打开菜单的菜单引用
    /// <summary>
    /// Non-generic stack of the menus covered by PushMenu; its top is what GetMenuOwner returns. It
    /// is created in Start, so the stack methods and GetMenuOwner need Start to have run first.
    /// </summary>
    private Stack popMenus;

    //　public static references
    public static GameEngineMenuManager menuManager;                // 菜单管理类


    /// <summary>
    /// Runs before any Start, so the static reference is set before other scripts use it; if
    /// several instances exist, the last one to wake wins.
    /// </summary>
    public virtual void Awake()
    {
        // assign menu manager static reference of this instance
        menuManager = this;

        if (canvasLoading != null)
        {
            canvasLoading.gameObject.SetActive(false);
        }

        // Turning logEnabled off silences every later Debug call from any script, so this is the
        // last line this path logs.
        Debug.Log("======");
        // 禁用当前日志输出
        Debug.unityLogger.logEnabled = false;
    }

    public virtual void Start()
    {
        popMenus = new Stack();

        if (intialMenu)
            ShowMenu(intialMenu, true, initalMenuOpenDelayTime);

        if (canvasLoading != null)
        {
            // Looks for a descendant named "Text" under the loading canvas; if there is none, the
            // label is left as it is.
            Transform loadingText= FindchildWithCondition.Instance.FindDescendant(canvasLoading.transform, "Text");
            if (loadingText != null)
            {
                loadingText.GetComponent<Text>().text = "加载中...";
            }
        }
    }

    /*
     * 开始游戏
     */
    public void StartGame(GameEngineMenu caller_, string sceneName)
    {
        // Only the caller's header is used here, to hide the menu title while the scene loads.
        caller = caller_;

        //生成背景，加载界面（游戏加载画面）
        if (canvasLoading != null)
        {
            canvasLoading.gameObject.SetActive(true);
        }
        // resource cleanup
        Resources.UnloadUnusedAssets();
        // Forces a collection after asking Unity to unload unused assets, before the new scene
        // starts loading.
        GC.Collect();

        // hide the title of the menu
        if (caller.menuHeader != null)
        {
            caller.menuHeader.FadeOutPanel(0f);
        }

        StartCoroutine(LoadLevel(sceneName));

    }

    /*
     * 加载场景的协程方法
     */
    IEnumerator LoadLevel(string sceneName)
    {
        // With allowSceneActivation false, Unity stops reported progress at 0.9 until activation
        // is allowed. The loop waits for that point and then lets the scene switch.
        async = SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            yield return null;
        }

        async.allowSceneActivation = true;
    }

    /*
     * 开启菜单
     */
    private void OpenMenu(GameEngineMenu menu, float overrideOpenMenuTime = -1f)
    {
        // -1 is the sentinel meaning "no override". For example, a menu with openDelayTime 0.5
        // opens after 0.5 s when the override is -1, and at once when the override is 0.
        float openDelayTime = menu.openDelayTime;
        if (overrideOpenMenuTime != -1f)
        {
            openDelayTime = overrideOpenMenuTime;
        }

        // DelayedOpenMenu takes no argument and opens whatever CurrentMenu is when the timer
        // fires, which may not be the menu passed here.
        if (openDelayTime != 0)
        {
            // delay menu open
            Invoke("DelayedOpenMenu", openDelayTime);
        }
        else
        {
            // open menu now
            menu.IsOpen = true;
        }
    }

    /// <summary>
    /// Follows previousMenu links starting at menuChain and returns true if menu is anywhere on
    /// that chain; a null chain gives false.
    /// </summary>
    private bool MenuChainContains(GameEngineMenu menuChain, GameEngineMenu menu)
    {
        GameEngineMenu chain = menuChain;

        while (chain != null)
        {
            if (menu == chain)
                return true;

            chain = chain.previousMenu;
        }

        return false;
    }

    /// <summary>
    /// Showing the menu that is already current does nothing, and its callbacks are kept. Otherwise
    /// the current menu is closed (IsClosing, OnMenuClosing, then IsOpen false) before the new one
    /// becomes current. Passing null just closes the current menu.
    /// </summary>
    public void ShowMenu(GameEngineMenu menu, bool setPrevious, float overrideOpenMenuTime, Action onMenuOpen, Action onMenuOpened, Action onMenuClose, Action onMenuClosed)
    {
        if (CurrentMenu == menu)
            return;

        // close the current menu
        if (CurrentMenu != null)
        {
            CurrentMenu.IsClosing = true;
            CurrentMenu.OnMenuClosing();
            CurrentMenu.IsOpen = false;
        }

        GameEngineMenu previousMenu = CurrentMenu;

        // find the menu reference in menu list
        CurrentMenu = menu;

        // assign the current reference

        if (CurrentMenu)
        {
            // If the target is still playing its close, its close callbacks are forced to run if
            // they haven't yet, and its Animator is reset so the new open starts from a clean
            // state.
            if (CurrentMenu.IsClosing)
            {
                Animator anim = CurrentMenu.GetComponent<Animator>();
                if (anim != null)
                {
                    if (!CurrentMenu.onMenuCloseCalled)
                        CurrentMenu._OnMenuClose();
                    if (!CurrentMenu.onMenuClosedCalled)
                        CurrentMenu._OnMenuClosed();

                    // rebind as there are issues with animator
                    anim.Rebind();
                }
            }

            // All four callbacks are replaced on every call, so passing null clears any left over
            // from an earlier show.
            CurrentMenu.onMenuOpen = onMenuOpen;
            CurrentMenu.onMenuOpened = onMenuOpened;
            CurrentMenu.onMenuClose = onMenuClose;
            CurrentMenu.onMenuClosed = onMenuClosed;

            CurrentMenu.gameObject.SetActive(true);

            // make sure the menu components gets enabled
            CurrentMenu.gameObject.SetActive(true);

            // Links the new menu back to the old one. For example, showing B over A sets
            // B.previousMenu = A. If C→B→A already exists and A is shown from C, the chain check
            // finds A and leaves A's link alone, so no loop forms.
            if (setPrevious)
            {
                // setup back menu reference
                if (previousMenu == null || previousMenu.previousMenu != CurrentMenu)
                {
                    // ensure we are not causing any recursive menu stack
                    if (!MenuChainContains(previousMenu, CurrentMenu))
                        CurrentMenu.previousMenu = previousMenu;
                }
            }
            // Moves the menu last among its siblings, so it draws on top of them.
            CurrentMenu.gameObject.transform.SetAsLastSibling();
            // call the on menu opening method
            CurrentMenu.OnMenuOpening();
            // open menu
            OpenMenu(CurrentMenu, overrideOpenMenuTime);
        }
    }
    public void ShowMenu(GameEngineMenu menu, Action onMenuOpen=null, Action onMenuOpened=null, Action onMenuClose=null, Action onMenuClosed=null)
    {
        ShowMenu(menu, true, -1f, onMenuOpen, onMenuOpened, onMenuClose, onMenuClosed);
    }
    public void ShowMenu(GameEngineMenu menu, bool setPrevious, float overrideOpenMenuTime = -1f)
    {
        ShowMenu(menu, setPrevious, overrideOpenMenuTime, null, null, null, null);
    }

    void DelayedOpenMenu()
    {
        if (CurrentMenu != null)
            CurrentMenu.IsOpen = true;
    }

    /// <summary>
    /// Passes setPrevious false so going back does not rewrite any links. When there is no previous
    /// menu, ShowMenu(null) closes the current menu and CurrentMenu becomes null.
    /// </summary>
    public void BackMenu()
    {
        ShowMenu(CurrentMenu != null ? CurrentMenu.previousMenu : null, false);
    }

    #region Menu Stack Management

    /// <summary>
    /// A null menu is ignored. The covered menu is not closed: it stays open and visible, but its
    /// navigation and CanvasGroup interaction are turned off until PopMenu brings it back.
    /// </summary>
    public void PushMenu(GameEngineMenu menu, Action onMenuOpen = null, Action onMenuOpened = null, Action onMenuClose = null, Action onMenuClosed = null)
    {
        if (menu == null)
            return;

        if (CurrentMenu != null)
        {
            popMenus.Push(CurrentMenu);
            CurrentMenu.DisableNavigation();
            CurrentMenu.OnMenuPush();
            // 使当前菜单不可交互
            if(CurrentMenu.GetComponent<CanvasGroup>() != null)
                CurrentMenu.GetComponent<CanvasGroup>().interactable = false;
        }

        GameEngineMenu previousMenu = CurrentMenu;

        // find the menu reference in menu list
        CurrentMenu = menu;

        // assign the current reference

        if (CurrentMenu)
        {
            // 菜单管理
            if (CurrentMenu.IsClosing)
            {
                Animator anim = CurrentMenu.GetComponent<Animator>();
                if (anim != null)
                {
                    if (!CurrentMenu.onMenuCloseCalled)
                        CurrentMenu._OnMenuClose();
                    if (!CurrentMenu.onMenuClosedCalled)
                        CurrentMenu._OnMenuClosed();

                    // rebind as there are issues with animator
                    anim.Rebind();
                    // Unlike ShowMenu, the push path clears IsClosing once the interrupted close
                    // has been finished.
                    CurrentMenu.IsClosing = false;
                }
            }

            // 动作
            CurrentMenu.onMenuOpen = onMenuOpen;
            CurrentMenu.onMenuOpened = onMenuOpened;
            CurrentMenu.onMenuClose = onMenuClose;
            CurrentMenu.onMenuClosed = onMenuClosed;

            CurrentMenu.gameObject.SetActive(true);

            // make sure the menu components gets enabled
            CurrentMenu.gameObject.SetActive(true);

            // A pushed menu has no back link, so leaving it goes through PopMenu rather than
            // BackMenu.
            if (CurrentMenu != null)
                CurrentMenu.previousMenu = null;

            CurrentMenu.gameObject.transform.SetAsLastSibling();

            // call the on menu opening method
            CurrentMenu.OnMenuOpening();

            // open menu
            OpenMenu(CurrentMenu, -1f);

            if (previousMenu != null)
            {
                // The covered menu is told it was pushed only after the new menu has begun
                // opening.
                previousMenu.OnMenuPushed();
            }
        }
    }


    public GameEngineMenu GetPreviousMenu()
    {
        // Always returns null; the back link is read from CurrentMenu.previousMenu instead.
        return null;
    }

    //外部接受菜单，弹出界面，控制当前菜单的navigation时候重新选择第一个。
    public void PopMenu(bool ignoreNotify = false)
    {
        // The covered menu is taken off the stack and told through OnMenuPop about the menu that
        // is leaving, before that menu closes. It then gets its interaction and navigation back,
        // and OnMenuPopped receives the closed menu. With an empty stack, the current menu closes
        // and CurrentMenu becomes null. ignoreNotify skips both notifications.
        GameEngineMenu pop = null;

        if (popMenus.Count > 0)
        {
            pop = popMenus.Pop() as GameEngineMenu;
        }

        if (pop != null && !ignoreNotify)
        {
            pop.OnMenuPop(CurrentMenu);
        }

        if (CurrentMenu != null)
        {
            CurrentMenu.IsClosing = true;
            CurrentMenu.OnMenuClosing();
            CurrentMenu.IsOpen = false;
        }

        // find the menu reference in menu list
        if (pop != null)
        {

            GameEngineMenu poppedMenu = CurrentMenu;
            CurrentMenu = pop;

            if (CurrentMenu.GetComponent<CanvasGroup>() != null)
                CurrentMenu.GetComponent<CanvasGroup>().interactable = true;

            CurrentMenu.EnableNavigation();
            if (!ignoreNotify)
                CurrentMenu.OnMenuPopped(poppedMenu);


        }
        // assign the current reference
        else
        {
            CurrentMenu = null;
        }
    }

    #endregion

    /// <summary>
    /// Runs only when nothing is selected or the selected object has become inactive, the current
    /// menu is interactable, and it has initial selectables. The previous frame's selection is
    /// restored if it is still selectable; otherwise the menu's initial selectable gets focus.
    /// </summary>
    public virtual void Update()
    {

        //相应的选择器不出现在当前菜单会有问题
        if (GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == null || !GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject.activeInHierarchy)
        {
            //当前界面存在
            if (CurrentMenu != null && CurrentMenu._canvasGroup.interactable)
            {
                if (CurrentMenu.initialSelectedGameObject != null || (CurrentMenu.initialSelectables != null && CurrentMenu.initialSelectables.Count > 0))
                {
                    // restore the last selected game object if any 
                    if (lastSelectedGameObject != null)
                    {
                        Selectable selectable = lastSelectedGameObject.GetComponent<Selectable>();
                        //是可交互的
                        if (GameEngineFocusable.IsSelectable(selectable))
                        {
                            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = selectable.gameObject;
                        }
                        else
                        {
                            // menu update will handle initial selectable
                            CurrentMenu.FocusInitialSelectable();
                        }
                    }
                    else
                    {
                        // menu update will handle initial selectable
                        CurrentMenu.FocusInitialSelectable();//自动重新选择initialSelectedGameObject
                    }
                }
            }
        }

        // Recorded after any restore, so the restored object is what the next frame falls back to.
        lastSelectedGameObject = GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject;
    }

    #region Location

    /// <summary>
    /// Uses Dictionary.Add, which throws on a duplicate key, so dict must not already hold these
    /// keys. "Location" is added even when no manager exists.
    /// </summary>
    public static void AddMenuLocationData(Dictionary<string, object> dict)
    {
        if (menuManager != null)
        {
            if (menuManager.CurrentMenu != null)
            {
                if (!string.IsNullOrEmpty(menuManager.CurrentMenu.location))
                {
                    dict.Add("CurrentMenu", menuManager.CurrentMenu.location);
                }
            }

            GameEngineMenu owner = menuManager.GetMenuOwner();
            if (owner != null)
            {
                if (!string.IsNullOrEmpty(owner.location))
                {
                    dict.Add("OwnerMenu", owner.location);
                }
            }
        }

        dict.Add("Location", GameEngineSingleton<GameEngine>.Instance.location);
    }

    /// <summary>
    /// Returns the menu directly under the current pushed menu, or null when nothing has been
    /// pushed.
    /// </summary>
    public GameEngineMenu GetMenuOwner()
    {
        if (popMenus.Count > 0)
        {
            return popMenus.Peek() as GameEngineMenu;
        }

        return null;
    }

    #endregion
}

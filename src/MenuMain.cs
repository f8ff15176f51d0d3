/*
 * Runs the main menu. On Awake it boots engine singletons and music, trims buttons by build
 * configuration and autoplay support, and loads a notice canvas while a stored read flag is 0.
 * Each time it is opened it registers for network events and re-login requests, then tries to log
 * in; closing unregisters both. A failed login opens a dialog offering offline play or a retry, or
 * an update dialog for an invalid version. Success and each network callback here end in
 * OnConnectionSuccess, which enables and registers push notifications. A return target stored in
 * GameProfile can send it straight on to another menu when it opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuMain : Menu
{
	[Header("Prefab")]
	public Dialog prefabDialog;
	public GameEngineMoreGamesMenu menuMoreGames;
	public MenuGameMode menuGameMode;
    public Background background;
    public Menu[] backToMenus;

	[Header("Assign")]
	public Button buttonPlay;

	public Button buttonAutoPlay;
    public Button buttonMoreGames;
    public Button buttonSettings;

    [NonSerialized]
	public bool quitDialogOpen;
	
    private bool firstShow = true;

	[NonSerialized]
	public bool loginAfterDisconnect;
    public Text labelVersion;

    public override void Awake ()
	{
        Debug.Log("=========");
        // The more-games button is relabeled here; its handler, OnMoreGamesClicked, calls the
        // Android exit helper rather than showing other games.
        FindchildWithCondition.Instance.FindDescendant(transform, "ButtonMoreGames").GetComponentInChildren<Text>().text = "离开\n游戏";

        // These run before base.Awake, so both singletons are initialized by the time the base
        // Menu setup runs.
        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineSingleton<GameEnginePatch>.Initialize();
		
		base.Awake();
		
		GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1f;
		
		background.ShowBlurred(false);
		background.ShowNormal(true);
		
		if(GameEngine.buildConfiguration.moreGamesSupported == false || GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
		{
			buttonMoreGames.gameObject.SetActive(false);
		}


        if(!GameEngineSingleton<Autoplay>.Instance.canAutoplayBeEnabled)
        {
            buttonAutoPlay.gameObject.SetActive(false);
        }


        // A missing key is stored as 0. While the flag is 0, each Awake requests the CanvasINS
        // asset and adds the handler below.
        if (!PlayerPrefs.HasKey("haveRead"))
        {
            PlayerPrefs.SetInt("haveRead", 0);
        }

        if (PlayerPrefs.GetInt("haveRead") == 0)
        {
            MonoSingleton<Load>.instance.LoadAssets("ins", "CanvasINS");
            // The handler is added on every Awake with this flag at 0 and is never removed, and every
            // load reaches it: it makes the notice only from "CanvasINS" and only while none shows.
            Load.OnLoadFinished += (o) =>
            {
                if (o.name != "CanvasINS" || FindObjectOfType<ButtonFunc>() != null) return;
                var notice = (GameObject)GameObject.Instantiate(o);
                // The added ButtonFunc is what the FindObjectOfType check above looks for, which
                // keeps a later load from making a second copy.
                notice.AddComponent<ButtonFunc>();
            };
        }
    }
    
    public override void OnMenuOpening()
	{
		background.ShowInlay(true); // for the loop sound effect
		// Awake already shows the normal background, so only later openings repeat it.
		if(firstShow == false)
		{
			background.ShowNormal(true);
		}
		firstShow = false;

		base.OnMenuOpening();
		
		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		// Example: after a game the profile holds a menu name. If an entry of backToMenus has that
		// name, that menu is shown, this one is deactivated and opening stops. With no match the
		// target is simply dropped. Because it is cleared to null, which differs from
		// string.Empty, later openings still enter this block, match nothing and set null again.
		if(gameProfile.returnToMenuAfterGame != string.Empty)
		{
			for(int i = 0; i < backToMenus.Length; i++)
			{
				if(backToMenus[i].name == gameProfile.returnToMenuAfterGame)
				{
					gameProfile.returnToMenuAfterGame = null;

					background.ShowBlurred(false);
					menuManager.ShowMenu(backToMenus[i], true);

					gameObject.SetActive(false);
					return;
				}
			}

			gameProfile.returnToMenuAfterGame = null;
		}
	}
	
	public override void Update ()
	{
		base.Update();
	}
	
	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		
		background.ShowInlay(false); // for the loop sound effect
	}
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
        
        labelVersion.text = "Version "+GameEngine.buildConfiguration.gameVersion;
        labelVersion.gameObject.SetActive(false);
    }
	
	public void OnPlayerLoginWithResult(GameEnginePlayerAccountLoginResult result)
	{
		OnConnectionSuccess();
	}
    
    public void LogLoginError(GameEnginePlayerAccountLoginResult result, DisconnectCause? cause)
	{
		OnConnectionSuccess();
    }
	
	public void OnConnectionFailed(GameEnginePlayerAccountLoginResult result, DisconnectCause? cause)
	{
        // LogLoginError runs OnConnectionSuccess, so the spinner is hidden and push registration
        // runs before the failure dialog is built.
        LogLoginError(result, cause);

        HideSpinner();
		
		// An invalid-version result shows only the update dialog, not the connection dialog.
		if(result != null && result.IsInvalidVersion())
		{
			ShowInvalidVersion(GameEngineSingleton<PlayerAccount>.Instance.requiredGameVersion);
			return;
		}
		
		Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
		dialog.labelHeader.text = "NO INTERNET CONNECTION";
		dialog.labelButtonLeft.text = "PLAY OFFLINE";
  		dialog.labelButtonRight.text = "TRY AGAIN";
		dialog.labelTitle.text = "Your internet connection is slower than usual or not working.";
		// Detail lines are appended under the title: the error message in red, the cause in
		// yellow. Example: a null result with a cause adds only the yellow cause line.
		if(result != null || cause.HasValue)
		{
			if(result != null && result.error != null)
			{
				dialog.labelTitle.text += "\n<color=red>" + result.error.errorMessage + "</color>";
			}
			if(cause.HasValue)
			{
				dialog.labelTitle.text += "\n<color=yellow>" + cause.ToString() + "</color>";
			}
		}
		dialog.labelText.text = string.Empty;
		dialog.onRightButton = OnLoginTryAgain;
		dialog.onLeftButton = OnPlayOffline;
		dialog.initialSelectedGameObject = dialog.panelButtonRight;
		dialog.onCloseIsRight = true; // cross on the right panel -> same as try again etc.
        
        // A banned account replaces the header and title outright, dropping the appended detail
        // lines; the buttons and their handlers stay the same.
        if(result != null && result.error != null && result.error.playFabError.Error == PlayFab.PlayFabErrorCode.AccountBanned)
        {
	        dialog.labelHeader.text = "YOUR ACCOUNT HAS BEEN BANNED";
	        dialog.labelButtonLeft.text = "PLAY OFFLINE";
	        dialog.labelButtonRight.text = "TRY AGAIN";
	        dialog.labelTitle.text = "You have been <color=red>suspected for cheating and are TEMPORARLY banned.</color> If you think this happend by accident please contact us at <color=teal>support@gamestudio.example</color>";
        }

		menuManager.PushMenu(dialog);

		// Under autoplay the dialog presses its right button by itself after 2 to 4 seconds, which
		// retries the login.
		if(GameEngineSingleton<Autoplay>.Instance.isAutoplayActive == true)
		{
			dialog.Invoke("OnRightButtonClicked", UnityEngine.Random.Range(2f, 4f));
		}
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay();
		// Each autoplay update tries to start play; OnAutoPlayClicked only proceeds when
		// EnableAutoplay returns true.
		OnAutoPlayClicked();
	}

	public void OnConnectionSuccess()
	{
		HideSpinner();

		OnVersionOk(null);
	}

	public void OnVersionOk(Dialog dialog)
	{
        // OnReLoginRequired sets this to false before a retry; this is where it is turned back on.
        notificationsEnabled = true;
		GameEngineSingleton<GameEnginePushNotification>.Instance.RegisterPushNotifications();
	}
	
	public void TryLogin()
	{
		ShowSpinner();
		// Failures from this path carry no disconnect cause, so the dialog shows only the result's
		// error text.
		GameEngineSingleton<PlayerAccount>.Instance.Login(OnPlayerLoginWithResult, result => OnConnectionFailed(result, null));
	}
	
	public void Disconnect()
	{
		GameEngineSingleton<NetworkManager>.Instance.Disconnect();
	}
	
	public override void OnNetworkConnectFailed(DisconnectCause cause)
	{
		OnConnectionSuccess();
	}

	public override void OnNetworkConnectedMaster()
	{
		OnConnectionSuccess();
	}

	public override void OnNetworkDisconnected()
	{
		OnConnectionSuccess();
	}

	public void OnLoginTryAgain(Dialog dialog)
	{
		TryLogin();
	}

	public void OnPlayOffline(Dialog dialog)
	{
		OnVersionOk(dialog);
    }

	public void ShowInvalidVersion(string requiredVersion)
	{
		Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
		dialog.labelHeader.text = "NEW VERSION AVAILABLE";
  		dialog.labelButtonRight.text = "UPDATE";
		dialog.labelTitle.text = "Please download the newest version '" + requiredVersion + "' from the store.";
		dialog.labelText.text = string.Empty;
		dialog.onRightButton = OnDownloadNewVersion;
		dialog.initialSelectedGameObject = dialog.panelButtonRight;
		// The update dialog stays open after UPDATE is pressed; its handler calls AskToRateApp
		// with true.
		dialog.dontCloseOnButtonClick = true;

		menuManager.PushMenu(dialog);
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
		
		// Paired with the removals in OnMenuClosing, so network and re-login events reach this
		// menu only between opened and closing.
		GameEngineSingleton<NetworkManager>.Instance.AddListener(this);
		PlayerAccount.onReLoginRequired += OnReLoginRequired;

		TryLogin();
	}

	public override void OnMenuClosing()
	{
		base.OnMenuClosing();
		
		background.ShowBlurred(true);
		
		GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
		PlayerAccount.onReLoginRequired -= OnReLoginRequired;
	}
	
	
	public void OnDownloadNewVersion(Dialog dialog)
	{
		GameEngineSingleton<GameEngine>.Instance.AskToRateApp(true);
	}
	
	public void OnMoreGamesClicked()
	{
        MonoSingleton<CallAndroidHelper>.instance.CallAndroidExit();
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
    }
	
	public void OnSettingsClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		// quickly fade because we've a blurred background which would otherwise flicker
		menuManager.ShowMenu(menuManager.menuOptions, null, null, null, null);
        
		gameObject.SetActive(false);
    }
    
    public void OnPlayClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		menuManager.ShowMenu(menuGameMode);
        gameObject.SetActive(false);

    }
	
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	}
	
	public void OnAskQuit()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		Dialog dialog = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
		dialog.labelTitle.text = "Exit " + GameEngine.buildConfiguration.appName + "?";
		dialog.labelText.text = "Are you sure you want to close " + GameEngine.buildConfiguration.appName + "?";
		dialog.labelButtonLeft.text = "QUIT";
		dialog.onLeftButton = OnQuit;
		dialog.labelButtonRight.text = "ABORT";
		dialog.onRightButton = OnQuitCancel;
		dialog.initialSelectedGameObject = dialog.panelButtonRight;
		// Both dialog buttons reset this flag.
		quitDialogOpen = true;
		menuManager.PushMenu(dialog);
	}
	
	public void OnQuit(Dialog dialog)
	{
		quitDialogOpen = false;
		Application.Quit();
	}
	
	public void OnQuitCancel(Dialog dialog)
	{
		quitDialogOpen = false;
	}

	public void OnAutoPlayClicked()
	{
		if(GameEngineSingleton<Autoplay>.Instance.EnableAutoplay() == true)
		{
			OnPlayClicked();
		}
	}

	public void OnReLoginRequired()
	{
		// A re-login request is acted on only while this menu is open, on top and the user is
		// logged in. Notifications stay off until the new login reaches OnVersionOk.
		if(IsOpen == true && menuManager.CurrentMenu == this && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn() == true)
		{
			notificationsEnabled = false;
			TryLogin();
		}
	}

    private void OnEnable()
    {
        // Enabling and disabling this menu each send a code to the Android helper.
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("99");
    }

    private void OnDisable()
    {
        MonoSingleton<CallAndroidHelper>.instance.CallAndroid("199");
    }
}

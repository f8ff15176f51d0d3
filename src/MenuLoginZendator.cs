/*
 * Drives an account menu with three panels (login, register, forgot password) and passes the typed
 * values to the PlayerAccount singleton. Login and registration requests show the spinner and pass
 * this class's result and error methods as callbacks, and those callbacks hide it again. A
 * successful login or registration runs OnCancel. From a sub-panel, OnCancel steps back to the
 * login panel; from the login panel it pops the menu. Opening the menu always starts on the login
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

public class MenuLoginZendator : Menu
{
    // PUBLIC

    public Text labelUserName;

    /// <summary>
    /// The Show methods keep exactly one of these three active, and OnCancel checks which one is
    /// active to decide between going back to login and leaving the menu.
    /// </summary>
    public RectTransform panelRegister;
    public RectTransform panelLogin;
    public RectTransform panelForgotPassword;

    public InputField inputLoginUserName;
    public InputField inputLoginPassword;

    public InputField inputRegisterUserName;
    public InputField inputRegisterPassword;
    public InputField inputRegisterEMail;
    public InputField inputForgotPasswordEMail;

    /// <summary>
    /// Each label is cleared when its panel is shown. OnLoginError writes the same message to all
    /// three, so the visible panel shows it whichever request failed.
    /// </summary>
    public Text labelStatusLogin;
    public Text labelStatusRegister;
    public Text labelStatusForgotPassword;

    public RectTransform panelLoginFacebook;
    public RectTransform panelLoginGooglePlay;
    public RectTransform panelLoginGameCenter;

    public MenuLoginZendator()
	{
	}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		ShowLogin();
	}

	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
	}

	// QUIT

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		menuManager.BackMenu();
	}

	// LOGIN

	public void ShowLogin()
	{
		panelRegister.gameObject.SetActive(false);
		panelForgotPassword.gameObject.SetActive(false);

		panelLogin.gameObject.SetActive(true);

        // After these lines, Google Play login is shown and Game Center is hidden. Facebook is
        // only hidden here, when the build lacks its SDK, and nothing here turns it back on.
        panelLoginGooglePlay.gameObject.SetActive(false);
        panelLoginGameCenter.gameObject.SetActive(false);
        panelLoginGooglePlay.gameObject.SetActive(true);
        if (!GameEngine.buildConfiguration.isFacebookSDKSupported)
        {
            panelLoginFacebook.gameObject.SetActive(false);
        }

        labelStatusLogin.text = string.Empty;
	}

	public void ShowRegister()
	{
		panelLogin.gameObject.SetActive(false);
		panelForgotPassword.gameObject.SetActive(false);

		panelRegister.gameObject.SetActive(true);

		labelStatusRegister.text = string.Empty;
	}

	public void ShowForgotPassword()
	{
		panelLogin.gameObject.SetActive(false);
        panelForgotPassword.gameObject.SetActive(true);
        panelRegister.gameObject.SetActive(false);

        labelStatusForgotPassword.text = string.Empty;
	}

	// LINK DWID

	public void OnLinkZendatorID()
	{
	}

	// REGISTER

	public void OnShowRegisterPanel()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();

		ShowRegister();
	}

	public void OnShowLoginPanel()
	{
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

		ShowLogin();
	}

	public void OnShowForgotPasswordPaneFl()
	{
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

		ShowForgotPassword();
	}

	public void OnLogin()
	{
        this.ShowSpinner();

		GameEngineSingleton<PlayerAccount>.Instance.LoginWithZendatorID(inputLoginUserName.text, inputLoginPassword.text, OnLoginResult, OnLoginError);
	}

	public void OnRegister()
	{
        this.ShowSpinner();

		GameEngineSingleton<PlayerAccount>.Instance.AddZendatorID(inputRegisterUserName.text, inputRegisterPassword.text, inputRegisterEMail.text, OnAddZendatorIDResult, OnLoginError);
	}

	public void OnSend()
	{
		GameEngineSingleton<PlayerAccount>.Instance.SendRecoveryMail(inputForgotPasswordEMail.text, OnSendRecoveryMailResult, OnLoginError);
	}

	public void OnCancel()
	{
		// Clears the delayed call set by OnSendRecoveryMailResult, so a manual cancel within that
		// second does not trigger a second step back.
		CancelInvoke("OnCancel");

        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // The register and forgot-password panels both step back to login; from the login panel
        // the whole menu is popped.
        if (panelForgotPassword.gameObject.activeSelf)
		{
			ShowLogin();
		}
		else if (panelRegister.gameObject.activeSelf)
		{
			ShowLogin();
		}
		else
		{
			menuManager.PopMenu();
		}
	}
	
	public void OnAddZendatorIDResult(GameEnginePlayerAccountAddZendatorIDResult result)
	{
		this.HideSpinner();

		// Registration is sent from the register panel, so this normally returns to login rather
		// than closing the menu.
		OnCancel();
	}

	public void OnLoginResult(GameEnginePlayerAccountLoginResult result)
	{
        this.HideSpinner();

		OnCancel();
	}

	public void OnSendRecoveryMailResult(GameEnginePlayerAccountSendRecoveryMailResult result)
	{
		this.HideSpinner();

		// The status text stays visible for one second, then OnCancel returns from the
		// forgot-password panel to login.
		Invoke("OnCancel", 1f);
		labelStatusForgotPassword.text = "Recovery mail sent";
	}

	public void OnLoginError(GameEnginePlayerAccountError error)
	{
        this.HideSpinner();

        labelStatusLogin.text = error.errorMessage;
		labelStatusRegister.text = error.errorMessage;
		labelStatusForgotPassword.text = error.errorMessage;
	}

	public void OnLoginFacebook()
	{
        this.ShowSpinner();

		GameEngineSingleton<PlayerAccount>.Instance.LoginWithFacebook(OnLoginResult, OnLoginError);
	}

	public void OnLoginGooglePlay()
	{
        this.ShowSpinner();

		// Google Play login first needs an authenticated GameEngineGameCenter session. An
		// authentication failure is wrapped in a GameEnginePlayerAccountError so it takes the same
		// OnLoginError path, which hides the spinner.
		if (GameEngineSingleton<GameEngineGameCenter>.Instance.IsAuthenticated() == false)
		{
			GameEngineSingleton<GameEngineGameCenter>.Instance.Authenticate(delegate {
				GameEngineSingleton<PlayerAccount>.Instance.LoginWithGooglePlay(OnLoginResult, OnLoginError);
			}, delegate(string error) {
                GameEnginePlayerAccountError e = new GameEnginePlayerAccountError();
				e.errorMessage = error;
				OnLoginError(e);
			});
		}
		else
		{
			GameEngineSingleton<PlayerAccount>.Instance.LoginWithGooglePlay(OnLoginResult, OnLoginError);
		}
	}

	public void OnLoginGameCenter()
	{
	}
}

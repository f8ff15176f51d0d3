using PlayFab;
using Xunit;

public class J05_LoginZendatorTests : GameTest
{
    [Fact]
    public void J05_LoginZendator_RegisterRecoverLogOutAndLogIn()
    {
        MenuMain main = StartGame();
        // The account ID before linking: unlinking must change it and logging in again must bring
        // it back.
        string id = Account.userProfile.userPlayerAccountID;
        main.menuHeader.OnPlayerProfileClicked();
        MenuPlayerProfile profile = RunUntilOpen<MenuPlayerProfile>();
        profile.OnLinkZendatorID();
        MenuLoginZendator login = RunUntilOpen<MenuLoginZendator>();
        login.OnShowRegisterPanel();
        login.inputRegisterUserName.text = "skater1";
        login.inputRegisterPassword.text = "secret1";
        login.inputRegisterEMail.text = "s@x.org";
        login.OnRegister();
        // Registering ends on the login panel; waiting for the spinner too keeps the next step
        // from starting while the request is still running.
        RunUntil(() => login.panelLogin.gameObject.activeSelf && !login.IsSpinnerActive());
        Assert.False(Account.IsGuest());

        login.OnShowForgotPasswordPaneFl();
        login.inputForgotPasswordEMail.text = "s@x.org";
        login.OnSend();
        RunUntil(() => login.labelStatusForgotPassword.text == "Recovery mail sent");
        // The recovery mail goes to the address given at registration, and only once.
        Assert.Equal(new[] { "s@x.org" }, PlayFabServerStandIn.recoveryMails);
        RunUntil(() => login.panelLogin.gameObject.activeSelf);
        login.OnCancel();
        RunUntilOpen<MenuPlayerProfile>();
        Assert.True(profile.buttonUnlinkZendatorID.gameObject.activeSelf);

        profile.OnUnlinkZendatorID();
        // Unlinking makes a new guest account, so the ID read at the start no longer matches.
        RunUntil(() => Account.IsGuest() && profile.IsInteractable());
        Assert.NotEqual(id, Account.userProfile.userPlayerAccountID);
        Assert.True(profile.buttonLinkZendatorID.gameObject.activeSelf);

        profile.OnLinkZendatorID();
        RunUntilOpen<MenuLoginZendator>();
        login.inputLoginUserName.text = "skater1";
        login.inputLoginPassword.text = "secret1";
        login.OnLogin();
        RunUntilOpen<MenuPlayerProfile>();
        // Logging in with the registered name returns the account from before the unlink, not the
        // guest made by it.
        Assert.Equal(id, Account.userProfile.userPlayerAccountID);
        Assert.Equal("skater1", profile.panelProfile.labelUserName.text);
        Assert.Empty(errors);
    }

    [Theory]
    [InlineData("password", "Invalid username or password")]
    [InlineData("empty", "The Username field is required.")]
    [InlineData("facebook", "cancelled")]
    [InlineData("google", "cancelled")]
    public void J05_FailedLogin_ShowsItsErrorText(string how, string text)
    {
        StartGame();
        PlayFabServerStandIn.Player other = PlayFabServerStandIn.AddPlayer("Other");
        other.Username = "skater2";
        other.Password = "secret2";
        Manager.PushMenu(Manager.menuLoginZendator);
        MenuLoginZendator login = RunUntilOpen<MenuLoginZendator>();
        // "empty" clears both fields; the other cases give the right name with a wrong password
        // (secret3 against secret2).
        login.inputLoginUserName.text = how == "empty" ? "" : "skater2";
        login.inputLoginPassword.text = how == "empty" ? "" : "secret3";
        if (how == "facebook") login.OnLoginFacebook();
        else if (how == "google") login.OnLoginGooglePlay();
        else login.OnLogin();
        // Checking the spinner too keeps an early status text from ending the wait before the
        // request is over.
        RunUntil(() => login.labelStatusLogin.text != "" && !login.IsSpinnerActive());
        Assert.Contains(text, login.labelStatusLogin.text);
        // A failed login keeps the player on the login menu as a guest.
        Assert.Same(login, Manager.CurrentMenu);
        Assert.True(Account.IsGuest());
        Assert.Empty(errors);
    }
}

/*
 * Shows an incoming online challenge so the player can ignore or accept it. SetChallengeRequest
 * must run first: it checks the requested event against the local account, either refuses the
 * request over the network and returns false, or fills the labels and returns true. While open,
 * the menu listens to NetworkManager, so an abort for the same request closes it. Accept passes
 * the stored request on to the online challenges menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuChallengeRequest : Menu
{
    public RankStatus rankStatus;
    public Image imageCountry;
    public Button buttonIgnore;
    public Button buttonAccept;
    public Text labelName;
    public Text labelPrice;
    public Text labelEvent;
    public Image imageProfile;
    public Image imageEvent;

    public MenuOnlineChallenges menuOnlineChallenges;
    /// <summary>
    /// Kept from SetChallengeRequest and used later for refusal, abort matching, accept and the
    /// profile popup.
    /// </summary>
    GameEngineChallengeRequest challengeRequest = null;

    public MenuPlayerProfilePopup menuProfilePopup;

    /// <summary>
    /// Reset on each opening, so a stale abort from an earlier request cannot close a new one.
    /// </summary>
    public bool challengeAborted = false;

    public AudioClip audioChallengeReceived = null;

    public override void OnMenuOpening()
    {
        base.OnMenuOpening();
        challengeAborted = false;
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();
        // Paired with RemoveListener in OnMenuClosing, so abort notices only reach this menu while
        // it is shown.
        GameEngineSingleton<NetworkManager>.Instance.AddListener(this);

        GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioChallengeReceived);
    }

    public override void OnMenuClosing()
    {
        base.OnMenuClosing();
        GameEngineSingleton<NetworkManager>.Instance.RemoveListener(this);
    }

    public bool SetChallengeRequest(GameEngineChallengeRequest request)
    {
        // Any refusal below sends its reason to the sender and returns false without storing the
        // request. The first failing check decides the reason: a missing configuration gives
        // "Event expired", and a locked event or collection is checked before a disabled
        // collection.
        EventConfiguration eventConfiguration = GameEngineSingleton<PlayerAccount>.Instance.GetEventConfigurationForUniqueEventID(request.data["UniqueEventID"].ToString());

        if (eventConfiguration != null)
        {
            if (eventConfiguration.IsLocked())
            {
                GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event is locked for opponent");
                return false;
            }

            if ( eventConfiguration.eventCollection.IsLocked() )
            {
                GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event is locked for opponent");
                return false;
            }

            if (eventConfiguration.eventCollection.IsDisabled())
            {
                GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event is not available for opponent");
                return false;
            }

            imageEvent.sprite = eventConfiguration.eventDefinition.spriteLogo;
            labelEvent.text = "" + eventConfiguration.EventID;

            GameModeDefinition gameModeDefinition =  GameEngineSingleton<GameProfile>.Instance.GetGameModeDefinition(eventConfiguration.eventDefinition.eventGameMode);
            // The event label becomes the event ID plus the game mode suffix when there is one,
            // for example "12 Pro".
            if (!string.IsNullOrEmpty(gameModeDefinition.suffix))
                labelEvent.text += " " + gameModeDefinition.suffix;
        }
        else
        {
            GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(request, "Event expired");
            return false;
        }

        this.challengeRequest = request;
        labelName.text = "" + request.playerName;

        // Rank and flag start hidden and are shown only when the sender included those keys.
        rankStatus.gameObject.SetActive(false);
        imageCountry.gameObject.SetActive(false);

        if (request.data.ContainsKey("SenderRank"))
        {
            rankStatus.gameObject.SetActive(true);
            rankStatus.SetRank(int.Parse(request.data["SenderRank"].ToString()));
        }

        if (request.data.ContainsKey("SenderCountry"))
        {
            imageCountry.gameObject.SetActive(true);
            imageCountry.sprite = GameEngineSingleton<GameProfile>.Instance.countryFlags.GetFlagForCountryCode(request.data["SenderCountry"].ToString());
        }

        // The fee is formatted with thousand separators and no decimals, so 12500 shows as
        // "12,500" under a culture that groups with commas.
        labelPrice.text = "" + ((int)request.data["Fee"]).ToString("N0");
        imageProfile.sprite = request.playerProfileImage;


        return true;
    }

    public override void OnChallengeRequestAborted(GameEngineChallengeRequest challengeRequest_)
    {
        base.OnChallengeRequestAborted(challengeRequest_);

        // No request stored means nothing can match.
        if (challengeRequest == null)
            return;

        // Both the player ID and the request uid must match, so an abort of another request from
        // the same player is ignored.
        if (challengeRequest.playerID == challengeRequest_.playerID && challengeRequest.uid == challengeRequest_.uid)
        {
            // The flag stops a second abort notice from popping a second menu.
            if (!challengeAborted)
            {
                challengeAborted = true;
                menuManager.PopMenu();
            }
        }
    }

    public override void OnMenuPopped(GameEngineMenu menu)
    {
        // This runs while the menu is still open after an abort. If another menu such as the
        // profile popup was on top when the abort arrived, the first PopMenu removes that menu,
        // and this handler then pops this one.
        if (IsOpen)
        {
            if (challengeAborted)
            {
                menuManager.PopMenu();
            }
        }
    }


    public void OnIgnoreClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        GameEngineSingleton<NetworkManager>.Instance.SendIgnoreChallengeRequest(this.challengeRequest, "Rejected");

        menuManager.PopMenu();
    }

    public void OnAcceptClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();

        // Popping first reveals the menu underneath. If that menu is already the online challenges
        // menu, the request is handed over and started there. Otherwise that menu is shown and
        // then given the request.
        menuManager.PopMenu();
        if (menuManager.CurrentMenu == this.menuOnlineChallenges)
        {
            this.menuOnlineChallenges.challengeRequest = this.challengeRequest;
            this.menuOnlineChallenges.ChallengeRequest();
        }
        else
        {
            menuManager.ShowMenu(this.menuOnlineChallenges);
            this.menuOnlineChallenges.challengeRequest = this.challengeRequest;
        }
    }

    public void OnPlayerProfileClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click();
        menuProfilePopup.playerID = challengeRequest.playerID;

        menuManager.PushMenu(this.menuProfilePopup);
    }

    public override void UpdateAutoplay()
    {
        base.UpdateAutoplay();

        // There is about a 5% chance each update to ignore. Failing that, a fresh roll gives a 5%
        // chance to accept, about 9.75% for an action in all.
        if (UnityEngine.Random.Range(0, 100) < 5)
        {
            OnIgnoreClicked();
        }
        else if (UnityEngine.Random.Range(0, 100) < 5)
        {
            OnAcceptClicked();
        }
    }
}

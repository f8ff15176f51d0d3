/*
 * Shows a player profile in one of three exclusive states: loading, user not found, or the full
 * profile. ShowProfile stores the profile and fills name, ID, rank, XP bar, coins, country flag
 * and win statistics, then requests the avatar and swaps it in if one arrives. Update spins the
 * spinner while the loading panel is active. OnShareClicked shares the stored profile's ID, so
 * ShowProfile must have run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelProfile : MonoBehaviour {
  public RectTransform panelProfile;
  public RectTransform panelLoading;
  public RectTransform panelUserNotFound;
  public Text labelUserNotFound;
  public Image imageSpinner;
  public Text labelUserName;
  public Text labelPlayerAccountID;
  public Text labelWonGames;
  public Text labelWonCoins;
  public Text labelLeague;
  public Text labelWonTournaments;
  public Text labelWonEvents;
  public Text labelTouchToShare;
  public RankStatus rankStatus;
  public RectTransform xpBarFill;
  public RectTransform xpBarFrame;
  public Text labelXP;
  public Text labelCoins;
  public Image imageProfilePicture;
  public CountryFlags countryFlags;
  public Image imageCountry;

  public PlayerAccountProfile currentProfile;
  public void ShowProfileNotFound () {
    panelUserNotFound.gameObject.SetActive (true);
    panelProfile.gameObject.SetActive (false);
    // The app name is upper-cased to match the rest of the message.
    labelUserNotFound.text = "USER DIDN'T PLAY " + GameEngine.buildConfiguration.appName.ToUpper () + " YET.";
    panelLoading.gameObject.SetActive (false);
  }

  public void ShowProfile (PlayerAccountProfile profile) {
    currentProfile = profile;
    panelLoading.gameObject.SetActive (false);
    panelProfile.gameObject.SetActive (true);
    panelUserNotFound.gameObject.SetActive (false);

    labelUserName.text = profile.userDisplayName;
    labelPlayerAccountID.text = "ID: " + profile.userPlayerAccountID;

    imageProfilePicture.sprite = profile.userProfilePicture;

    var rankInfo = GameEngineSingleton<GameProfile>.Instance.rankDefinition.GetRankInfo (profile.xp);

    rankStatus.SetRank (rankInfo);

    labelLeague.text = "League: " + rankInfo.league.name;

    // Bar width is the frame width minus 4 units, times the progress fraction: a 204-wide frame at
    // 0.5 gives 100.
    xpBarFill.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, (xpBarFrame.rect.width - 4f) * (float)rankInfo.xpRequiredForNextRankPercent);

    labelXP.text = string.Empty + rankInfo.xpRelativeToRank + " / " + rankInfo.xpRequiredForNextRank;

    // Coins and the share hint are shown only for the local user.
    if (profile.isLocalUser) {
      labelCoins.gameObject.SetActive (true);
      labelCoins.text = profile.coins.ToString ("N0");
      if (labelTouchToShare != null) {
        labelTouchToShare.gameObject.SetActive (true);
      }
    } else {
      labelCoins.gameObject.SetActive (false);
      if (labelTouchToShare != null) {
        labelTouchToShare.gameObject.SetActive (false);
      }
    }

    // Without touch support the share hint stays hidden, even for the local user.
    if (!GameEngine.buildConfiguration.touchSupported && labelTouchToShare != null) {
      labelTouchToShare.gameObject.SetActive (false);
    }

    // If there is no flag for the country code, the image is hidden rather than left empty.
    Sprite flag = countryFlags.GetFlagForCountryCode (profile.userCountryCode);
    if (flag == null) {
      imageCountry.gameObject.SetActive (false);
    } else {
      imageCountry.gameObject.SetActive (true);
      imageCountry.sprite = flag;
    }

    string statsWons = string.Empty + profile.winsTotal + " of " + (profile.winsTotal + profile.losesTotal);
    int total = profile.winsTotal + profile.losesTotal;
    // Skipped when no games were played, which avoids dividing by zero. Two wins out of 3 gives
    // 66.67, truncated to "2 of 3 (66%)".
    if (total != 0) {
      int percent = (int) ((float) profile.winsTotal / total * 100f);
      statsWons += " (" + percent + "%)";
    }
    labelWonGames.text = statsWons;



    labelWonCoins.text = profile.wonCoinsTotal.ToString ("N0");
    labelWonTournaments.text = string.Empty + profile.wonTournaments;
    labelWonEvents.text = string.Empty + profile.wonEvents;

    // The avatar loads asynchronously; a null result keeps the profile sprite set above.
    GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL (profile.userAccountInfo.TitleInfo.AvatarUrl, (result) => {
      if (result != null) {
        imageProfilePicture.sprite = result;
      }
    });
  }

  public void ShowLoading () {
    panelLoading.gameObject.SetActive (true);
    panelUserNotFound.gameObject.SetActive (false);
    panelProfile.gameObject.SetActive (false);
  }

  public void Update () {

    if (panelLoading.gameObject.active) {
      var t = imageSpinner.transform;

      // Turning -360 degrees per second about z spins the spinner once a second clockwise,
      // whatever the frame rate.
      t.Rotate (new Vector3 (0, 0, -360 * Time.deltaTime));
    }
  }

  public void OnShareClicked() {
     if (!GameEngine.buildConfiguration.touchSupported) {
      return;
    }

    // Only a local profile is shared; taps on other profiles do nothing.
    if (currentProfile.isLocalUser) {
      GameEngineSingleton<GameEngineAudio>.Instance.Click ();
      GameEngineSingleton<GameEngineSharing>.Instance.ShareText ("My " + GameEngine.buildConfiguration.appName +" Profile ID", currentProfile.userPlayerAccountID);
    }
  }
}

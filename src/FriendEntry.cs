/*
 * A friend list row. UpdateProfile requests the Facebook avatar asynchronously and then refreshes
 * the status. UpdateOnlineStatus colours the status image from chatFriend.onlineStatus, sets the
 * challenge label and plays the came-online clip. The invited, wasOffline and wasPlaying flags
 * carry state between calls, so whether the sound plays depends on what the previous refresh saw.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendEntry : MonoBehaviour
{
    public Text labelName;
    public Image imageProfile;
    public string facebookID;
    public string playerID;
    public Button buttonRemove;
    public Button buttonViewProfile;
    public Button buttonChallenge;
    public Text labelChallenge;
    public Image imageOnlineStatus;
    public bool invited;
    public bool wasOffline;
    public bool wasPlaying;
    public AudioClip audioClipCameOnline;
    public GameEngineChatFriend chatFriend;

    public void UpdateProfile()
    {
        if (facebookID != null)
        {
            GameEnginePlayerAccount<PlayerAccount>.GetUserFacebookAvatar(facebookID, (result) =>
            {
                // The callback may run after the row is gone, so imageProfile is checked before
                // use.
                if (result != null && imageProfile != null)
                {
                    imageProfile.sprite = result;
                }
            });
        }

        UpdateOnlineStatus();
    }

    public void UpdateOnlineStatus()
    {
        bool playSound = false;

        if (imageOnlineStatus == null)
        {
            return;
        }

        // Without chatFriend, nothing is changed and no sound plays.
        if (chatFriend != null)
        {
            // Red means offline, yellow means playing, and green means online but not playing.
            imageOnlineStatus.color = Color.red;

            if (IsOnline())
            {
                if (IsPlaying())
                {
                    wasPlaying = true;
                    imageOnlineStatus.color = Color.yellow;
                }
                else
                {
                    // Leaving the playing state while still online plays the clip, the same as
                    // coming online.
                    if (wasPlaying == true)
                    {
                        wasPlaying = false;
                        playSound = true;
                    }

                    imageOnlineStatus.color = Color.green;
                }

                // Change challenge button if online to ready to be challenged.
                if (labelChallenge != null)
                {
                    labelChallenge.text = "CHALLENGE";
                }

                // If request was sent and user is now online, play the came-online sound.
                if (invited == true)
                {
                    playSound = true;
                    invited = false;
                }

                // A friend who was offline and is now online also triggers the came-online sound.
                if (wasOffline == true)
                {
                    wasOffline = false;
                    playSound = true;
                }
            }
            else
            {
                // This is remembered so the next refresh that finds the friend online plays the
                // clip.
                wasOffline = true;
                // Change challenge button if offline to change to invite later on when online.
                if (labelChallenge != null)
                {
                    labelChallenge.text = "INVITE";
                }

                // Show waiting when a pending challenge is already sent.
                if (invited == true && labelChallenge != null)
                {
                    labelChallenge.text = "WAITING...";
                }
            }
        }

        // However many conditions set playSound, the clip plays at most once per call.
        if (playSound == true)
        {
            GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipCameOnline);
        }
    }

    public bool IsOnline()
    {
        // Any positive status counts as online, and only a status of 3 means playing.
        return chatFriend != null && chatFriend.onlineStatus > 0;
    }

    public bool IsPlaying()
    {
        return chatFriend != null && chatFriend.onlineStatus == 3;
    }
}

/*
 * Drives one leaderboard row: a click plays a sound and raises onClicked, and UpdateProfile fills
 * in the avatar and country flag. The avatar comes from a sprite cached on the passed leaderboard
 * entry when there is one, otherwise from an asynchronous download keyed by avatarURL.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LeaderboardEntry : MonoBehaviour
{
    public Action onClicked;
    public Text labelRank;
    public Text labelName;
    public Text labelScore;
    public GameEnginePlayerAccountCurrencyLabelRepresentation labelCurrency;
    public Image imageProfile;
    public Image imageCountry;
    public string avatarURL;
    public string country;
    public RankStatus rankStatus;
    public Image panelBackground;

    public void OnClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (onClicked != null)
        {
            onClicked();
        }
    }

    public void SetAvatarSprite(Sprite sprite)
    {
        if (imageProfile != null)
        {
            imageProfile.gameObject.SetActive(true);
            imageProfile.sprite = sprite;
        }
    }

    /// <summary>
    /// With an empty avatarURL the avatar image is left as it is; the country flag is set and shown
    /// in every case.
    /// </summary>
    public void UpdateProfile(GameEnginePlayerAccountLeaderboardEntry leaderboardEntry = null)
    {
        if (!String.IsNullOrEmpty(avatarURL))
        {
            if (leaderboardEntry != null && leaderboardEntry.avatarSprite != null)
            {
                SetAvatarSprite(leaderboardEntry.avatarSprite);
            }
            else
            {
                // The callback can arrive after this row has been reused or destroyed; the row
                // takes the picture only while it still shows the same URL.
                string url = avatarURL;
                GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(avatarURL, delegate (Sprite result) {
                    if (result != null)
                    {
                        if (url == avatarURL)
                        {
                            SetAvatarSprite(result);
                        }

                        // The downloaded sprite is cached on the entry even if this row has moved
                        // on, so a later call with that entry skips the download.
                        if (leaderboardEntry != null)
                        {
                            leaderboardEntry.avatarSprite = result;
                        }
                    }
                });
            }
        }

        imageCountry.sprite = GameEngineSingleton<GameProfile>.Instance.countryFlags.GetFlagForCountryCode(country);
        imageCountry.gameObject.SetActive(true);
    }
}

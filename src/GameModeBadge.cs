using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a promotion badge for the game mode whose key equals id and whose promotionText is not
/// empty.
/// </summary>
public class GameModeBadge : MonoBehaviour
{
    public String id;
    public Text labelText;
    PlayerAccountTitleDataGameMode mode;
    public DateTime promotionEnd = DateTime.MinValue;

    public void Configure()
    {
        // Reset before the lookup, so a mode that is no longer found hides the badge.
        mode = null;
        promotionEnd = DateTime.MinValue;

        if (GameEngineSingleton<PlayerAccount>.Instance.titleData.GameMode != null
            && GameEngineSingleton<PlayerAccount>.Instance.titleData.GameMode.Count > 0)
        {
            foreach (KeyValuePair<String, PlayerAccountTitleDataGameMode> kvp in GameEngineSingleton<PlayerAccount>.Instance.titleData.GameMode)
            {
                if (kvp.Key == id && !string.IsNullOrEmpty(kvp.Value.promotionText))
                {
                    mode = kvp.Value;
                    break;
                }
            }
        }

        ConfigureBadge();
    }

    public void ConfigureBadge()
    {
        // Cancels any earlier repeating update so that calls do not stack.
        CancelInvoke("UpdateBadge");
        if (mode == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!String.IsNullOrEmpty(mode.promotionTime))
        {
            // Parsed with the current culture. When promotionTime is empty, the badge shows no
            // countdown and never expires.
            promotionEnd = DateTime.Parse(mode.promotionTime);
        }

        gameObject.SetActive(true);
        // UpdateBadge also runs right away so the label is filled before the first repeat.
        InvokeRepeating("UpdateBadge", 0, 0.5f);

        UpdateBadge();
    }

    public void UpdateBadge()
    {
        int promotionSecondsLeft = 0;

        if (promotionEnd != DateTime.MinValue)
        {
            System.DateTime now = System.DateTime.UtcNow;
            // Parsed end time is compared to UtcNow, so promotionTime should be given in UTC.
            TimeSpan ts = promotionEnd - now;
            int seconds = (int)ts.TotalSeconds;
            if (seconds <= 0)
            {
                gameObject.SetActive(false);
                return;
            }
            promotionSecondsLeft = seconds;
        }

        string text = mode.promotionText;

        if (promotionSecondsLeft > 0)
        {
            String timeString = string.Empty;
            TimeSpan t = TimeSpan.FromSeconds(promotionSecondsLeft);
            // For example, 93784 s gives "1 Day, 02:03:04", and 180000 s gives "2 Days, 02:00:00".
            if (t.Days > 1)
            {
                timeString = string.Empty + t.Days.ToString() + " Days, " + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            }
            else if (t.Days == 1)
            {
                timeString = "1 Day, " + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            }
            else
            {
                timeString = string.Empty + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
            }

            // "#TIME#" in the promotion text is replaced with the countdown.
            text = text.Replace("#TIME#", timeString);
        }

        labelText.text = text;
    }
}

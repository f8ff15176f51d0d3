/*
 * Shows one past match in a history list: the score pair, a colored WIN, DRAW or LOSE result, and
 * an avatar loaded from avatarURL.
 */
using UnityEngine;
using UnityEngine.UI;


public class HistoryEntry : MonoBehaviour
{

    public Color colorWin;
    public Color colorLose;
    public Color colorDraw;

    public Image imageBackground;
    public Text textResult;
    public Text labelName;
    public Image imageProfile;
    public string playerID;
    public string avatarURL;
    public Text labelScore;
    public Button buttonViewProfile;

    public void SetResult(int result, int score, int scoreOp)
    {
        // For score 3 and scoreOp 1 this shows "3 : 1"; any result other than 0, 1 or 2 leaves the
        // background and result text unchanged.
        labelScore.text = string.Empty + score + " : " + scoreOp;

        if (result == 0) // loss
        {
            imageBackground.color = colorLose;
            textResult.text = "LOSE";
        }
        if (result == 1) // draw
        {
            imageBackground.color = colorDraw;
            textResult.text = "DRAW";
        }
        if (result == 2) // win
        {
            imageBackground.color = colorWin;
            textResult.text = "WIN";
        }
    }

    public void UpdateProfile()
    {
        if (avatarURL != null)
        {
            GameEnginePlayerAccount<PlayerAccount>.GetAvatarFromURL(avatarURL, result =>
            {
                // Both checks run when the download finishes, so a missing sprite or an image
                // destroyed in the meantime leaves the profile picture as it was.
                if (result != null)
                if (imageProfile != null)
                {
                    imageProfile.sprite = result;
                }
            });

        }
    }



}

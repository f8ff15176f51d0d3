/*
 * Shows a score on a TextMeshPro label, coloured with the profile's local-team or opponent-team
 * domination colour depending on localOwner.
 */
using UnityEngine;
using TMPro;



public class ScoreShield : MonoBehaviour
{
    public TextMeshPro scoreText;



    public void UpdateScore(bool localOwner, int score)
    {
        if (localOwner)
        {
            scoreText.color = GameProfile.Instance.colorDominationTeamLocal;
        }
        else
        {
            scoreText.color = GameProfile.Instance.colorDominationTeamOpponent;
        }

        // Update score
        scoreText.text = score.ToString();
    }
}

/*
 * Plain data holder for both sides' ramp scores, ownership flags and a ScoreShield.
 */
using UnityEngine;

public class DominationData : MonoBehaviour
{
    public int rampScore;
    public int rampScoreOpponent;
    public bool isLocalOwner;
    public bool isOpponentOwner;

    public ScoreShield scoreShield;
}

/*
 * Holds the UI references for one player's info display; the name label is hidden when the
 * component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : MonoBehaviour
{
	public Text labelScore;
	public Text labelName;
	public Text labelTime;
	public RankStatus rankStatus;
	public Image imageProfile;
	public Image connectIssue;
	public SpeechBubble speechBubble;
	public Image imageScore;
	public Image imageCountryFlag;
	[HideInInspector]
	public Color teamColor;

	void Start()
	{
		labelName.gameObject.SetActive(false);
	}
}

/*
 * Holds the skater and board selection buttons, labels and attribute panels; its only behaviour
 * shows or hides the test sticker.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelConfigure : MonoBehaviour
{
	public Button buttonBoardNext;
	public Button buttonBoardPrev;
	public Button buttonSkaterNext;
	public Button buttonSkaterPrev;

	public Text labelSkater;
	public Text labelBoard;

	public Image stickerTest;

	public RectTransform panelAttributesSkater;
	public RectTransform panelAttributesBoard;

	public void ShowTestSticker(bool show)
	{
		stickerTest.gameObject.SetActive(show);
	}
}

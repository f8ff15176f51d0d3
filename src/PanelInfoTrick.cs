/*
 * Shows a trick's name and the joypad input that triggers it. GameProfile assigns a trick to each
 * of twelve input slots, each with its own image here. Rebuild compares the shown trick with every
 * slot, showing the trick's icon in matching slots and hiding the rest. Clean does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInfoTrick : MonoBehaviour
{
	public Text label;
 	public Image imageUp;
	public Image imageUpRight;
	public Image imageRight;
	public Image imageDownRight;
	public Image imageDown;
	public Image imageDownLeft;
	public Image imageLeft;
	public Image imageUpLeft;
	public Image imageUpThenUpLeft;
	public Image imageUpThenUpRight;
	public Image imageDownThenDownLeft;
	public Image imageDownThenDownRight;

	public virtual void Clean()
	{
	}

	public virtual void Rebuild(TrickDefinition trick)
	{
		label.text = trick.itemName;

		GameProfile gameProfile = GameEngineSingleton<GameProfile>.Instance;
		SetJoypadImage(trick, imageUp, gameProfile.trickUp);
		SetJoypadImage(trick, imageUpRight, gameProfile.trickUpRight);
		SetJoypadImage(trick, imageRight, gameProfile.trickRight);
		SetJoypadImage(trick, imageDownRight, gameProfile.trickDownRight);
		SetJoypadImage(trick, imageDown, gameProfile.trickDown);
		SetJoypadImage(trick, imageDownLeft, gameProfile.trickDownLeft);
		SetJoypadImage(trick, imageLeft, gameProfile.trickLeft);
		SetJoypadImage(trick, imageUpLeft, gameProfile.trickUpLeft);
		SetJoypadImage(trick, imageUpThenUpLeft, gameProfile.trickUpThenUpLeft);
		SetJoypadImage(trick, imageUpThenUpRight, gameProfile.trickUpThenUpRight);
		SetJoypadImage(trick, imageDownThenDownLeft, gameProfile.trickDownThenDownLeft);
		SetJoypadImage(trick, imageDownThenDownRight, gameProfile.trickDownThenDownRight);
	}

	void SetJoypadImage(TrickDefinition thisTrick, Image image, TrickDefinition trick)
	{
		// Matching is by trickNo, not by reference; a trick assigned to several slots shows its
		// icon in each.
		if (thisTrick.trickNo == trick.trickNo)
		{
			image.sprite = trick.joypadIcon;
			image.gameObject.SetActive(true);
		}
		else
		{
			image.gameObject.SetActive(false);
		}
	}
}

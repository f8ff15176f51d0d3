/*
 * Reward popup whose open just passes through to its base class.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class MenuRewardPopup : GameEngineRewardPopup
{
	public override void OnMenuOpened()
    {
		base.OnMenuOpened();
    }
}

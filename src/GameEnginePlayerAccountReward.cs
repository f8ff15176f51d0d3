/*
 * Holds one reward as shown to the player: title, description, button text, an ID, currency
 * amounts, item names and an optional item instance.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;

public class GameEnginePlayerAccountReward
{
    public string Title;
    public string Description;
    public string Button;

    // RewardId in 'login_rewards', ProgramName for 'run_cloudscript'
    public string Id;

    public Dictionary<string, uint> Currency;

    public List<string> Items;
    public GameEngineItemInstance itemInstance = null;
}

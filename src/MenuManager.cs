/*
 * Extends GameEngineMenuManager only by one inspector-assigned item definition field.
 */
using UnityEngine;

public class MenuManager : GameEngineMenuManager
{
    public GameEngineItemDefinition rewardItemQuickgame;

    public MenuManager()
    {
    }
}

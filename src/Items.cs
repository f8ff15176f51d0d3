/*
 * Fills the item registry at startup from every definition list in GameProfile: in-app, reward,
 * game mode, trick, character, skateboard and chat packs.
 */
using UnityEngine;

public class Items : GameEngineItems<Items>
{
    public override void Awake()
    {
        // The base Awake runs first, before any items are added.
        base.Awake();

        foreach (GameEngineItemDefinition item in GameEngineSingleton<GameProfile>.Instance.inappDefinitions)
        {
            AddItem(item);
        }

        foreach (GameEngineItemDefinition item in GameEngineSingleton<GameProfile>.Instance.rewardDefinitions)
        {
            AddItem(item);
        }

        foreach (GameModeDefinition item in GameEngineSingleton<GameProfile>.Instance.gameModeDefinitions)
        {
            AddItem(item);
        }

        foreach (TrickDefinition item in GameEngineSingleton<GameProfile>.Instance.trickDefinitions)
        {
            AddItem(item);
        }

        foreach (CharacterDefinition item in GameEngineSingleton<GameProfile>.Instance.characterDefinitions)
        {
            AddItem(item);
        }

        foreach (SkateboardDefinition item in GameEngineSingleton<GameProfile>.Instance.skateboardDefinitions)
        {
            AddItem(item);
        }

        foreach (ChatDefinition item in GameEngineSingleton<GameProfile>.Instance.chatPackDefinitions)
        {
            AddItem(item);

            // Each chat pack is registered as an item, and each of its chats loads its stored
            // state, which HUD's chat sorting uses through lastUsed.
            foreach (Chat chat in item.chats)
            {
                chat.Load();
            }
        }
    }
}

using WordprocessorSupport;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class GameConfiguration
{
    public bool dummy;
}

public class GameProfile: GameEngineGameProfile<GameProfile>
{
    #region Game Configuration

    [Header("Colors")]
    public Color colorDominationTeamLocal = Color.white;
    public Color colorDominationTeamOpponent = Color.white;
    public Color colorPlaying = Color.white;
    public Color colorWaiting = Color.white;

    [Space(20)]
    [Header("Game specific configuration")]
    [Header("Definitions")]
    public List<LevelDefinition> levelDefinitions;
    public List<GameModeDefinition> gameModeDefinitions;
    public List<CharacterDefinition> characterDefinitions;
    public List<SkateboardDefinition> skateboardDefinitions;
    public List<TrickDefinition> trickDefinitions;
    public List<GameEngineItemDefinition> inappDefinitions;
    public List<GameEngineItemDefinition> rewardDefinitions;
    public List<GameModeDefinition> onlineGameModeDefinitions;
    public List<ChatDefinition> chatPackDefinitions;
    public List<Chat> chatDefinitions;
    [NonSerialized]
    [HideInInspector]
    public List<string> tips;

    public RankDefinition rankDefinition;
    public TrickDefinition trickUp;
    public TrickDefinition trickUpRight;
    public TrickDefinition trickRight;
    public TrickDefinition trickDownRight;
    public TrickDefinition trickDown;
    public TrickDefinition trickDownLeft;
    public TrickDefinition trickLeft;
    public TrickDefinition trickUpLeft;
    public TrickDefinition trickUpThenUpLeft;
    public TrickDefinition trickUpThenUpRight;
    public TrickDefinition trickDownThenDownLeft;
    public TrickDefinition trickDownThenDownRight;
    public CountryFlags countryFlags;

    private bool sortedSkateboards;

    public GameModeDefinition selectedGameModeDefinition
    {
        get
        {
            return _selectedGameModeDefinition;
        }
    }

    public EventConfiguration selectedEventConfiguration
    {
        get
        {
            return _selectedEventConfiguration;
        }
    }

    public LevelDefinition selectedLevelDefinition
    {
        get
        {
            return _selectedLevelDefinition;
        }
    }

    [HideInInspector]
    public string returnToMenuAfterGame;

    private GameModeDefinition _selectedGameModeDefinition;
    private EventConfiguration _selectedEventConfiguration;
    private LevelDefinition _selectedLevelDefinition;
    public EventReason selectedEventReason;
    public bool startedLevelScene;
    public bool refundDisconnectDisabled;

    public MultiplayerResult multiplayerResult;

    public void ApplyPatch()
    {
    }

#endregion


#region Unity Handlers
    // Use this for initialization
    void Awake()
    {
        tips = new List<string>();

        ApplyPatch();

        string[] args = Environment.GetCommandLineArgs();
        if (args != null)
        {
            foreach (string arg in args)
            {
                if (arg == "AutoPlay")
                {
                    GameEngineSingleton<Autoplay>.Instance.EnableAutoplay();
                }
            }
        }

        GameEngineSingleton<Items>.Initialize();

        // Collect all Chat type definitions
        chatDefinitions = new List<Chat>();
        foreach (ChatDefinition chatPack in chatPackDefinitions)
        {
            for (int j = 0; j < chatPack.chats.Count; j++)
            {
                chatPack.chats[j].itemPackDefinition = chatPack;
                chatDefinitions.Add(chatPack.chats[j]);
            }
        }
        // Sort pack items
        chatDefinitions.Sort(delegate (Chat x, Chat y)
        {
            return String.Compare(x.text, y.text);
        });
    }

    public Chat GetChat(string id)
    {
        foreach (Chat chat in chatDefinitions)
        {
            if (chat.id == id)
            {
                return chat;
            }
        }
        return null;
    }

    // Raised when the application is paused
    // Issue: not called on Samsung J3 on application quit
    void OnApplicationPause(bool pauseState)
    {
#if UNITY_ANDROID
        // extra save of computed milliseconds in case when pause is not triggered by losing focus
        // and score still needs to be saved before quit
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineSingleton<PlayerAccount>.Instance.SaveTime();
        }
#endif
    }

    // Raised when the application losses or regains focus
    void OnApplicationFocus(bool focusState)
    {
    }

    void OnApplicationQuit()
    {
#if UNITY_ANDROID
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineSingleton<PlayerAccount>.Instance.SaveTime();
        }
#endif
    }
#endregion

#region Level Select

    public void SetSelectedLevelDefinition(LevelDefinition levelDefinition, GameModeDefinition gameModeDefinition)
    {
        _selectedEventConfiguration = null;
        _selectedLevelDefinition = levelDefinition;
        _selectedGameModeDefinition = gameModeDefinition;
    }

    public void SetSelectedLevelDefinition(LevelDefinition levelDefinition, GameMode gameMode)
    {
        _selectedEventConfiguration = null;
        _selectedLevelDefinition = levelDefinition;
        _selectedGameModeDefinition = GetGameModeDefinition(gameMode);
    }

    public void SetSelectedEventConfiguration(EventConfiguration eventConfiguration)
    {
        _selectedEventConfiguration = eventConfiguration;
        _selectedLevelDefinition = eventConfiguration.eventDefinition.levelDefinition;
        _selectedGameModeDefinition = GetGameModeDefinition(eventConfiguration.eventDefinition.eventGameMode);
    }

#endregion

#region Extra helpers

    public void SortSkaters()
    {
        if (GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineStore itemsStore = GameEngineSingleton<PlayerAccount>.Instance.GetStore("Items");
            if (itemsStore != null)
            {
                // First, reset sorting
                foreach (CharacterDefinition characterDefinition in characterDefinitions)
                {
                    characterDefinition.itemSortOrder = 999;
                }

                // Then, re-sort, based on the ordering in the received store items list
                int sortOrder = 0;
                foreach (GameEngineStoreItem storeItem in itemsStore.storeItems)
                {
                    if (storeItem.itemDefinition.itemCategory == "Character")
                    {
                        CharacterDefinition characterDefinition = characterDefinitions.Find(x => x.itemID == storeItem.itemDefinition.itemID);
                        if (characterDefinition != null)
                        {
                            characterDefinition.itemSortOrder = sortOrder;
                        }
                        else
                        {
                            Debug.LogError("Character StoreItem not found in GameProfile: " + storeItem.itemDefinition.itemID);
                        }
                        sortOrder++;
                    }
                }
                // Sort the list
                characterDefinitions.Sort(delegate (CharacterDefinition x, CharacterDefinition y)
                {
                    return x.itemSortOrder - y.itemSortOrder;
                });
            }
        }
    }

    public void SortSkateboards()
    {
        if (!sortedSkateboards && GameEngineSingleton<PlayerAccount>.Instance.IsUserLoggedIn())
        {
            GameEngineStore itemsStore = GameEngineSingleton<PlayerAccount>.Instance.GetStore("Items");
            if (itemsStore != null)
            {
                // First, reset sorting
                foreach (SkateboardDefinition skateboardDefinition in skateboardDefinitions)
                {
                    skateboardDefinition.itemSortOrder = 9999;
                }

                // Then, re-sort, based on the ordering in the received store items list
                int sortOrder = 0;
                foreach (GameEngineStoreItem storeItem in itemsStore.storeItems)
                {
                    if (storeItem.itemDefinition.itemCategory == "Skateboard")
                    {
                        SkateboardDefinition skateboardDefinition = skateboardDefinitions.Find(x => x.itemID == storeItem.itemDefinition.itemID);
                        if (skateboardDefinition != null)
                        {
                            skateboardDefinition.itemSortOrder = sortOrder;
                        }
                        else
                        {
                            Debug.LogError("Skateboard StoreItem not found in GameProfile: " + storeItem.itemDefinition.itemID);
                        }
                        sortOrder += 10;
                    }
                }
                // Sort the list
                skateboardDefinitions.Sort(delegate (SkateboardDefinition x, SkateboardDefinition y)
                {
                    return x.itemSortOrder - y.itemSortOrder;
                });

                // Then get rid of UNSORTED skateboards (appears only during upgrade process/race conditions) and place them
                // behind the most likely physical original owned sibling
                {
                    List<SkateboardDefinition> unsortedSkateboards = new List<SkateboardDefinition>();
                    foreach (SkateboardDefinition skateboardDefinition in skateboardDefinitions)
                    {
                        if (skateboardDefinition.itemSortOrder == 9999)
                        {
                            unsortedSkateboards.Add(skateboardDefinition);
                        }
                    }

                    // Find exact name match
                    foreach (SkateboardDefinition unsortedSkateboard in unsortedSkateboards)
                    {
                        for (int index = 0; index < skateboardDefinitions.Count; index++)
                        {
                            SkateboardDefinition skateboardDefinition = skateboardDefinitions[index];
                            if (skateboardDefinition != null)
                            {
                                if (skateboardDefinition.itemSortOrder != 9999)
                                {
                                    if (unsortedSkateboard.itemName == skateboardDefinition.itemName || unsortedSkateboard.HasSameAttributes(skateboardDefinition))
                                    {
                                        unsortedSkateboard.itemSortOrder = skateboardDefinition.itemSortOrder + 1;
                                        skateboardDefinitions.Remove(unsortedSkateboard);
                                        skateboardDefinitions.Insert(index + 1, unsortedSkateboard);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Find best score
                    foreach (SkateboardDefinition unsortedSkateboard in unsortedSkateboards)
                    {
                        if (unsortedSkateboard.itemSortOrder == 9999)
                        {
                            for (int index = skateboardDefinitions.Count - 1; index >= 0; index--)
                            {
                                SkateboardDefinition skateboardDefinition = skateboardDefinitions[index];
                                if (skateboardDefinition != null)
                                {
                                    if (skateboardDefinition.itemSortOrder != 9999)
                                    {
                                        if (unsortedSkateboard.GetCombinedAttributes() > skateboardDefinition.GetCombinedAttributes())
                                        {
                                            unsortedSkateboard.itemSortOrder = skateboardDefinition.itemSortOrder + 1;
                                            skateboardDefinitions.Remove(unsortedSkateboard);
                                            skateboardDefinitions.Insert(index + 1, unsortedSkateboard);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                sortedSkateboards = true;
            }
        }
    }

    public void SetLastPlayedEventCollection(EventCollection eventCollection)
    {

        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("EventCollectionLastPlayed", eventCollection.Name);
    }

    public string GetLastPlayedEventCollection()
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("EventCollectionLastPlayed", null);
    }

    public void SetLastPlayedEvent(EventCollection eventCollection, EventConfiguration eventConfiguration)
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString(eventCollection.Name + ".LastPlayedEvent", eventConfiguration.EventID);
    }

    public string GetLastPlayedEvent(EventCollection eventCollection)
    {
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString(eventCollection.Name + ".LastPlayedEvent", null);
    }

    public string GetLastPlayedLevel()
    {
        string levelName = levelDefinitions[0].levelName;
        return GameEngineSingleton<GameEngineStorage>.Instance.plist.getString("LastPlayedLevel", levelName);
    }

    public void SetLastPlayedLevel(string levelName)
    {
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setString("LastPlayedLevel", levelName);
    }

    public LevelDefinition GetLevelDefinitionByName(string name)
    {
        foreach (LevelDefinition ld in levelDefinitions)
        {
            if (ld.levelName.Replace(" ", string.Empty) == name)
            {
                return ld;
            }
        }
        return null;
    }

    public GameModeDefinition GetGameModeDefinitionWithName(string name)
    {
        foreach (GameModeDefinition gm in gameModeDefinitions)
        {
            if (gm.name == name)
            {
                return gm;
            }
        }

        return null;
    }

    public GameModeDefinition GetGameModeDefinition(GameMode gameMode)
    {
        foreach (GameModeDefinition gm in gameModeDefinitions)
        {
            if (gm.gameMode == gameMode)
            {
                return gm;
            }
        }
        return null;
    }

    public EventDefinition GetOnlineEventDefinitionWithID(string eventID)
    {
        foreach (GameModeDefinition gmd in onlineGameModeDefinitions)
        {
            foreach (EventDefinition ed in gmd.eventDefinitions)
            {
                if (ed.eventID == eventID)
                {
                    return ed;
                }
            }
        }
        return null;
    }

    public TrickDefinition GetTrickDefinition(int trickNo)
    {
        foreach (TrickDefinition trickDefinition in trickDefinitions)
        {
            if (trickDefinition.trickNo == trickNo)
            {
                return trickDefinition;
            }
        }
        return null;
    }

    public bool HasTestBoard()
    {
        for (int j = 0; j < skateboardDefinitions.Count; j++)
        {
            SkateboardDefinition skateboardDefinition = skateboardDefinitions[j];
            if (skateboardDefinition.testOriginal != null)
            {
                if (skateboardDefinition.IsOwnedTestBoard())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public int GetSelectedBoardIndexSave(int defaultValue)
    {
        int result = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard", defaultValue);
        // sanity check
        if (result >= 0)
        {
            if (result >= skateboardDefinitions.Count)
            {
                result = 0; // no, this is a completely "nuke" level scenario, but it can happen
                GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedSkateboard", result);
            }
            else
            {
                SkateboardDefinition sbd = skateboardDefinitions[result];
                if (sbd != null)
                {
                    // don't allow test board, or a non-owned first level board (post-upgrade scenario issue)
                    if (sbd.IsNotOwnedTestBoard() || (sbd.IsOriginal() && !sbd.IsOwned()))
                    {
                        result = 0;
                        GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("SelectedSkateboard", result);
                    }
                }
            }
        }
        return result;
    }

    public SkateboardDefinition GetTestSkateboard(int maxBetterBoardIndex)
    {
        SkateboardDefinition result = null;
        if (!HasTestBoard())
        {
            SortSkateboards();
            List<SkateboardDefinition> unownedTestBoards = new List<SkateboardDefinition>();
            int selectedBoardIndex = GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("SelectedSkateboard", 0);
            int start = selectedBoardIndex + 1;
            int currentNonTestBoardIndex = 0;
            for (int j = start; j < skateboardDefinitions.Count; j++)
            {
                if (currentNonTestBoardIndex > maxBetterBoardIndex)
                {
                    break;
                }

                SkateboardDefinition skateboardDefinition = skateboardDefinitions[j];
                if (skateboardDefinition.IsTestBoard())
                {
                    if (!skateboardDefinition.testOriginal.unlockedOrOfflineCacheUnlocked)
                    {
                        unownedTestBoards.Add(skateboardDefinition);
                    }
                }
                else if (skateboardDefinition.itemType != GameEngineItemDefinition.ItemType.Offer)
                {
                    currentNonTestBoardIndex++;
                }
            }
            if (unownedTestBoards.Count > 0)
            {
                UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 100));
                int index = UnityEngine.Random.Range(0, unownedTestBoards.Count);
                result = unownedTestBoards[index];
            }
        }
        return result;
    }

#endregion
}

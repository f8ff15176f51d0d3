/*
 * Steps through the title's match-ranking rules to look for a room, then hosts one when none is
 * left. Start resets the rule cursor and calls Iterate; each Iterate asks NetworkManager to find a
 * room for the next rule that fits the player's effective rank, the rank from XP plus an equipment
 * bonus. Once the rules run out it creates a room and ignores further Iterate calls until Reset or
 * Start. Revenge and Challenge join a named room directly without using the rules.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;

public class MatchMaker
{
    private PlayerAccountTitleDataMatchRanking matchMaking;
    private GameEngineChallengeRequest challengeRequest;
    /// <summary>
    /// Starts at -1 because GetNextRule increments before reading, so each call resumes just after
    /// the last rule it returned.
    /// </summary>
    private int currentRuleIndex = 0;
    private bool hostingRoom = false;

    public MatchMaker(GameEngineChallengeRequest challengeRequest_)
    {
        challengeRequest = challengeRequest_;
        matchMaking = GameEngineSingleton<PlayerAccount>.Instance.titleData.MatchRanking;
        Reset();
    }
    
    public void Reset()
    {
        currentRuleIndex = -1;
        hostingRoom = false;
    }
    
    public void Start()
    {
        Reset();
        Iterate();
    }
    
    /// <summary>
    /// Takes the highest Level among owned characters, tricks and skateboards, each starting at 1,
    /// and scales their sum by EquipmentLevelFactor with truncation: levels 3, 2 and 1 with factor
    /// 0.5 give 3. With no profile or inventory the result is 3 times the factor, truncated.
    /// </summary>
    public int GetEquipmentBalance()
    {
        int charLevel = 1;
        int trickLevel = 1;
        int boardLevel = 1;
        
        if (GameEngineSingleton<PlayerAccount>.Instance.userProfile != null && GameEngineSingleton<PlayerAccount>.Instance.userProfile.userInventory != null)
        {
            foreach (ItemInstance instance in GameEngineSingleton<PlayerAccount>.Instance.userProfile.userInventory)
            {
                bool bFoundInList = false;

                foreach (CharacterDefinition charDef in GameEngineSingleton<GameProfile>.Instance.characterDefinitions)
                {
                    if (charDef.itemID == instance.ItemId && charDef.itemCustomStoreData != null && charDef.itemCustomStoreData.ContainsKey("Level"))
                    {
                        // Level is stored as a string, and int.Parse throws on one that is not a
                        // whole number.
                        int itemLevel = int.Parse((string)charDef.itemCustomStoreData["Level"]);
                        if (itemLevel > charLevel)
                        {
                            charLevel = itemLevel;
                        }
                        bFoundInList = true;
                        break;
                    }
                }
                
                // Tricks and boards are searched only for items not matched as characters; a trick
                // match does not set bFoundInList, so that item still goes through the skateboard
                // search.
                if (!bFoundInList)
                {
                    foreach (TrickDefinition trickDef in GameEngineSingleton<GameProfile>.Instance.trickDefinitions)
                    {
                        if (trickDef.itemID == instance.ItemId && trickDef.itemCustomStoreData != null && trickDef.itemCustomStoreData.ContainsKey("Level"))
                        {
                            int itemLevel = int.Parse((string)trickDef.itemCustomStoreData["Level"]);
                            if (itemLevel > trickLevel)
                            {
                                trickLevel = itemLevel;
                            }
                            break;
                        }
                    }
                }
                
                if (!bFoundInList)
                {
                    foreach (SkateboardDefinition skateDef in GameEngineSingleton<GameProfile>.Instance.skateboardDefinitions)
                    {
                        if (skateDef.itemID == instance.ItemId && skateDef.itemCustomStoreData != null && skateDef.itemCustomStoreData.ContainsKey("Level"))
                        {
                            int itemLevel = int.Parse((string)skateDef.itemCustomStoreData["Level"]);
                            if (itemLevel > boardLevel)
                            {
                                boardLevel = itemLevel;
                            }
                            break;
                        }
                    }
                }
            }
        }
        
        return (int)((charLevel + trickLevel + boardLevel) * GameEngineSingleton<PlayerAccount>.Instance.titleData.MatchRanking.EquipmentLevelFactor);
    }

    private PlayerAccountTitleDataMatchRankingRule GetNextRule()
    {
        // The rank is recomputed on every call, so a change in XP or inventory between calls
        // affects which later rules match. A rule fits when RankMin is at most the rank and
        // RankMax at least it: XP rank 5 plus balance 3 gives 8, matched by 5 to 10 but not by 9
        // to 12.
        int yourEffectiveRank = GameEngineSingleton<GameProfile>.Instance.rankDefinition.xpToRank(GameEngineSingleton<PlayerAccount>.Instance.userProfile.xp) + GetEquipmentBalance();
        
        while (true)
        {
            // iterate on our current rule
            ++currentRuleIndex;
            
            // did we get through them all?
            if (currentRuleIndex >= this.matchMaking.Rules.Count)
            {
                // Null means no rule is left, which Iterate answers by hosting.
                return null;
            }
            
            // are we in the rule's ranking range?
            PlayerAccountTitleDataMatchRankingRule rule = this.matchMaking.Rules[currentRuleIndex];
            if (rule.RankMin > yourEffectiveRank)
            {
                // no?  ok, try the next rule.
                continue;
            }
            if (rule.RankMax < yourEffectiveRank)
            {
                // no?  ok, try the next rule.
                continue;
            }
            
            return rule;
        }
    }

    // Call this every time we fail to find a suitable room.
    public void Iterate()
    {
        // While hosting, further calls do nothing until Reset clears hostingRoom.
        if (hostingRoom)
        {
            return;
        }
        
        PlayerAccountTitleDataMatchRankingRule nextRule = GetNextRule();
        if (nextRule == null)
        {
            hostingRoom = true;
            GameEngineSingleton<NetworkManager>.Instance.CreateRoom();
        }
        else
        {
            // The search uses the rule's RangeMin and RangeMax, not the rank bounds that selected
            // it.
            GameEngineSingleton<NetworkManager>.Instance.FindRoom(nextRule.RangeMin, nextRule.RangeMax);
        }
    }
    
    public void Revenge()
    {
        GameEngineSingleton<NetworkManager>.Instance.JoinRoom(GameEngineSingleton<NetworkManager>.Instance.revengeRoomName);
    }

    public void Challenge()
    {
        // The room comes from the challenge request given to the constructor, not from the ranking
        // rules.
        GameEngineSingleton<NetworkManager>.Instance.JoinRoom((string)challengeRequest.data["UniqueRoomID"]);
    }
}

using UnityEngine;

/// <summary>
/// A rider item whose acceleration and ollie height attributes are filled from store data.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "CharacterDefinition", menuName = "Zendator/Create Character Definition", order = 1)]
public class CharacterDefinition : ItemDefinition
{
    [Header("Attributes")]
    public GameEngineItemAttribute attributeAcceleration;
    public GameEngineItemAttribute attributeOllieJumpHeight;



    public GameEngineAnimatedCharacter prefabAnimatedCharacter;
    public bool isGirl;
    public bool isGhost;

    /// <summary>
    /// The base parse runs first, then the two rider attributes are read by name.
    /// </summary>
    public override void ParseAttributes()
    {
        base.ParseAttributes();

        ParseAttribute("Acceleration", attributeAcceleration);
        ParseAttribute("OllieJumpHeight", attributeOllieJumpHeight);
    }
}

using System;
using UnityEngine;

/// <summary>
/// A board item. A board with testOriginal set is a test copy of that original board.
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "SkateboardDefinition", menuName = "Zendator/Create Skateboard Definition", order = 1)]
public class SkateboardDefinition : ItemDefinition
{
    public Sprite previewSprite;
    public Texture texture;
    public GameObject prefabSkateboard;
    public SkateboardDefinition testOriginal;

	#region attributes
	[Header("Attributes")]
	public GameEngineItemAttribute attributeMaxSpeed;
	public GameEngineItemAttribute attributeRotationGround;
	public GameEngineItemAttribute attributeRotationAir;
    public bool hover;
	#endregion

	public override void ParseAttributes()
    {
        base.ParseAttributes();

        ParseAttribute("MaxSpeed", attributeMaxSpeed);
        ParseAttribute("RotationGround", attributeRotationGround);
        ParseAttribute("RotationAir", attributeRotationAir);
    }

    /// <summary>
    /// Compares only the three parsed values. The hover flag is ignored.
    /// </summary>
    public bool HasSameAttributes(SkateboardDefinition other)
    {
        return attributeMaxSpeed.value == other.attributeMaxSpeed.value
            && attributeRotationAir.value == other.attributeRotationAir.value
            && attributeRotationGround.value == other.attributeRotationGround.value;
           
    }

    /// <summary>
    /// Unweighted sum of the three attributes. For example, 3 + 2 + 4 gives 9.
    /// </summary>
    public float GetCombinedAttributes()
    {
        return (attributeMaxSpeed.value + attributeRotationAir.value + attributeRotationGround.value);
    }

    public bool IsTestBoard()
    {
        return testOriginal != null;
    }

    public bool IsOriginal()
    {
        return testOriginal == null;
    }

    /// <summary>
    /// True only when this is a test board and its original is unlocked, either online or from the
    /// offline cache.
    /// </summary>
    public bool IsTestBoardWithUnlockedOriginal()
    {
        return testOriginal != null && testOriginal.unlockedOrOfflineCacheUnlocked;
    }

    /// <summary>
    /// Ownership of a test board is judged by instance count, not by unlock state.
    /// </summary>
    public bool IsOwnedTestBoard()
    {
        return testOriginal != null && instancesCount > 0;
    }

    public bool IsNotOwnedTestBoard()
    {
        return testOriginal != null && instancesCount == 0;
    }

    public bool IsOwned()
    {
        return unlockedOrOfflineCacheUnlocked;
    }
}

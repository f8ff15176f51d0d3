using System;
using UnityEngine;

/// <summary>
/// A trick item. Its display name is swapped for a translation when the asset is enabled.
/// </summary>
[System.Serializable]
public class TrickDefinition : ItemDefinition
{
    [Header("Trick data")]
    public int trickNo;
    public string trickName;
    public Stick.AnimationState animationState;
    public Stick.AnimationState animationStateTrickEnd;
    public float boardRotateSpeed;
    public float boardToFeetYCorrection;
    public Vector3 boardRotation;
    public bool ignoreRotationForScore;
    public Sprite joypadIcon;



    #region attributes
    [Header("Attributes")]
    public GameEngineItemAttribute attributePoints;
    public GameEngineItemAttribute attributePointsShown;
    public GameEngineItemAttribute attributePointsPerTrickShown;
    #endregion

    /// <summary>
    /// The use count is stored in the plist under the asset name plus "Count" and defaults to 0, so
    /// renaming the asset resets the count.
    /// </summary>
    public int trickUsedCount
    {
        get
        {
            return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt(name + "Count", 0);
        }
        set
        {
            GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt(name + "Count", value);
        }
    }

    /// <summary>
    /// Store data can override boardRotateSpeed. The value is parsed with the invariant float
    /// format (a period as decimal separator), whatever the device's locale.
    /// </summary>
    public override void OnCatalogItemReceived(PlayFab.ClientModels.CatalogItem catalogItem)
    {
        base.OnCatalogItemReceived(catalogItem);
        if (itemCustomStoreData != null && itemCustomStoreData.ContainsKey("boardRotateSpeed"))
        {
            boardRotateSpeed = float.Parse((String)(itemCustomStoreData["boardRotateSpeed"]), System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public override void ParseAttributes()
    {
        base.ParseAttributes();

		ParseAttribute("Points", attributePoints);
		ParseAttribute("PointsShown", attributePointsShown);
		ParseAttribute("PointsPerTrickShown", attributePointsPerTrickShown);
    }

    #region trick name
    /// <summary>
    /// Runs each time the asset is enabled. trickName is used as a lookup key and then replaced by
    /// the translation, if one exists.
    /// </summary>
    void OnEnable()
    {
        MonoSingleton<CallAndroidHelper>.instance.InitTrans();

        String key = trickName;
        if (MonoSingleton<CallAndroidHelper>.instance.translates.ContainsKey(key))
        {
            trickName = MonoSingleton<CallAndroidHelper>.instance.translates[key];
        }
    }
    #endregion
}

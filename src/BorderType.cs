/// <summary>
/// One of the ScreenBorders edges (ScreenBorders.kBorderTypeCounts of them).
/// </summary>
public enum BorderType
{
    Top,
    Bottom,
    Left,
    Right
}

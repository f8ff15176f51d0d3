using UnityEngine;

/// <summary>
/// Shows a serialized field greyed out (not editable) in the inspector.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}

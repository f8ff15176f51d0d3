// Stand-in for the Unity engine (UnityEngine.UI: LayoutElement, the layout groups, LayoutRebuilder): layout settings held as set; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f;
        public float minHeight = -1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public bool childControlHeight = true;
        public bool childForceExpandHeight = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        // Places the children along the row in the engine; nothing is placed here.
        public void SetLayoutHorizontal() { }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
        public Axis startAxis;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    public static class LayoutRebuilder
    {
        // The engine lays the hierarchy out again at once; with no layout here there is nothing to do.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

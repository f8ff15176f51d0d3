// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): a scroll view holding its content, viewport, directions, velocity and scroll position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        // (0,0) is the bottom left, (1,1) the top right; nothing scrolls by itself.
        public Vector2 normalizedPosition = new Vector2(0f, 1f);

        public float horizontalNormalizedPosition
        {
            get { return normalizedPosition.x; }
            set { normalizedPosition.x = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition.y = value; }
        }
    }
}

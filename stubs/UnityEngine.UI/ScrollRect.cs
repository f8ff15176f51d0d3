// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): a scroll view holding its content, viewport, directions and velocity; the normalized scroll position places the content across its size less the viewport's and is read back from the content's position, as in the engine.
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
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // The view's and the content's extent on an axis in the view's space; content smaller than the view counts as
        // the view's size, grown about the content's pivot.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect view = ViewRect.rect;
            viewMin = view.min[axis];
            viewSize = view.size[axis];
            contentMin = 0f;
            contentSize = 0f;
            if (content == null) return;
            Vector3[] corners = new Vector3[4];
            content.GetWorldCorners(corners);
            float a = ViewRect.InverseTransformPoint(corners[0])[axis], b = ViewRect.InverseTransformPoint(corners[2])[axis];
            contentMin = Mathf.Min(a, b);
            contentSize = Mathf.Abs(b - a);
            if (contentSize < viewSize)
            {
                contentMin -= (viewSize - contentSize) * content.pivot[axis];
                contentSize = viewSize;
            }
        }

        float GetNormalizedPosition(int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            if (contentSize - viewSize < 0.0001f)
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            Bounds(axis, out viewMin, out viewSize, out contentMin, out contentSize);
            Vector2 position = content.anchoredPosition;
            float target = position[axis] + (viewMin - value * (contentSize - viewSize)) - contentMin;
            if (Mathf.Abs(position[axis] - target) > 0.01f)
            {
                position[axis] = target;
                content.anchoredPosition = position;
                velocity[axis] = 0f;
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine.Canvas, UnityEngine.CanvasGroup): the UI root's scale, and a group's alpha and interaction switches.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor = 1f;

        // Nothing is laid out or drawn, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

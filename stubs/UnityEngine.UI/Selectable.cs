// Stand-in for the Unity engine (UnityEngine.UI: Selectable, Navigation, ColorBlock, Button, InputField): controls that hold their state; a Button's click or submit invokes onClick.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { None = 0, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp;
        public Selectable selectOnDown;
        public Selectable selectOnLeft;
        public Selectable selectOnRight;
    }

    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f) };

        // interactable, and no enabled CanvasGroup above (up to one that ignores its parents) forbids it.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [System.NonSerialized] ButtonClickedEvent m_OnClick;

        // Listeners added at run time are not copied by Instantiate (as in the engine).
        public ButtonClickedEvent onClick
        {
            get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); }
            set { m_OnClick = value; }
        }

        // A click or submit reaches onClick only while the button is active and interactable.
        void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class InputField : Selectable
    {
        public string text = "";
    }
}

// Stand-in for the Unity engine (UnityEngine.UI and the canvas types): UI controls keep their state and call their listeners; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() => interactable;
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        [System.NonSerialized] ButtonClickedEvent click;
        // Listeners added at run time belong to this button only (Instantiate does not copy them).
        public ButtonClickedEvent onClick { get => click ??= new ButtonClickedEvent(); set => click = value; }
        // A click on an active, interactable button calls its listeners.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public partial class Slider : Selectable
    {
        float val;
        // The slider's range is 0..1.
        public float value { get => val; set => val = Mathf.Clamp01(value); }
    }

    public partial class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public partial class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    public abstract partial class LayoutGroup : UIBehaviour { }
    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public partial class GridLayoutGroup : LayoutGroup { }
}

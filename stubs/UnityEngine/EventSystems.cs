// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system, pointer event data and pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public partial class EventSystem : UIBehaviour
    {
        // The enabled event system (the last one enabled), as the scene holds it.
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        // There is no UI hit test here: pointer presses at screen positions (Engine.Tap) never land on
        // UI elements; UI controls are clicked by hierarchy path (Engine.Click).
        public bool IsPointerOverGameObject(int pointerId) => false;
        protected virtual void OnEnable() { current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }
    }

    public partial class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerPress { get; set; }
    }
}

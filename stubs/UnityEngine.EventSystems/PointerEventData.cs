// Stand-in for UnityEngine.EventSystems.PointerEventData (engine UI): the event argument of pointer enter/exit.
namespace UnityEngine.EventSystems
{
    /// <summary>A pointer (mouse) event.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}

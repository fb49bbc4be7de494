// Stand-in for UnityEngine.EventSystems.BaseEventData (engine UI): the event argument of select/deselect.
namespace UnityEngine.EventSystems
{
    /// <summary>An input event from an EventSystem.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }
}

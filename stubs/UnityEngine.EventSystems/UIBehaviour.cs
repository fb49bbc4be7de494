// Stand-in for UnityEngine.EventSystems.UIBehaviour (engine UI): base of UI components, lifecycle messages as protected virtuals.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>A MonoBehaviour whose Awake/OnEnable/OnDisable subclasses override; the engine calls the most-derived one by name.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

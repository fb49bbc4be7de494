using FMODUnity;
using UnityEngine;

namespace ElroMex
{
    //This system exists as a SO to keep parameter values stored in one place instead of several throughout our code, as well as for easy retrieval.
    public class FMODAudioEvent : ScriptableObject
    {
        //Stores all parameters relevant to this event that can be manipulated outside of engine updates.
        public Data fmodParameters;

        [System.Serializable]
        ///<summary>
        ///Data container for all relevant, editable event parameters.
        ///</summary>
        public struct Data
        {
            //Editable in Inspector.

            //Stored string path for our event.
            [EventRef] public string eventName;
            public string[] dynamicParameters;
            /// <summary>
            /// Each ParamRef holds a parameter name together with its value.
            /// </summary>
            public ParamRef[] staticParameters;
            //Is this event attached to a game object that spawns it?
            public bool attached;
            /// <summary>
            /// Chooses which of the two range fields below is meant to apply.
            /// </summary>
            public enum AlertSourceType { NONE, STATIC_RANGE, DYNAMIC_RANGE }
            public AlertSourceType alertType;
            //Does this audio event play above the SFX range and will be heard by allies?
            [Tooltip("This audio will also be heard by and alert nearby allies to investigate.")] public bool isSuspicious;
            /// <summary>
            /// Fixed distance paired with STATIC_RANGE, set in the Inspector.
            /// </summary>
            public float staticAlertRange;
            /// <summary>
            /// Paired with DYNAMIC_RANGE, so the range comes from the unit.
            /// </summary>
            public string dynamicAlertRange;    //String of the name of the variable on the unit.
        }
    }
}

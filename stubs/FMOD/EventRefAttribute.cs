// Stand-in for FMODUnity.EventRefAttribute and ParamRef (FMOD for Unity): inspector marker for event paths, and a named parameter value.
using System;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as an FMOD event path.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : PropertyAttribute { }

    /// <summary>A parameter name with the value to set on an event.</summary>
    [Serializable]
    public class ParamRef
    {
        public string Name;
        public float Value;
    }
}

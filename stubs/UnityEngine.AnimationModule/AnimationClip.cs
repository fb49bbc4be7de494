// Stand-in for UnityEngine.AnimationClip and AnimationEvent (engine): a clip is a length and timed events.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A clip: a length in seconds and events sent by name to the Animator's object as its time passes them.</summary>
    public class AnimationClip : Object
    {
        float m_Length;
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Host entry: a clip with a name and a length in seconds.</summary>
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }

        public float length { get { return m_Length; } }

        /// <summary>Host entry: adds an event, keeping the events ordered by time.</summary>
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }

        internal List<AnimationEvent> EventList { get { return m_Events; } }
    }

    /// <summary>A named call at a clip time, with the parameters handed to its receiver.</summary>
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }
}

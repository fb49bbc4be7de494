// Stand-in for UnityEngine.Motion, AnimationClip and AnimationEvent (engine): a clip is a length and timed events.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>What an animator state plays.</summary>
    public class Motion : Object { }

    /// <summary>A clip: a length in seconds and events sent by name to the Animator's object as its time passes them.</summary>
    public class AnimationClip : Motion
    {
        float m_Length;
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationClip() { }
        /// <summary>Host entry: a clip with a name and a length in seconds.</summary>
        public AnimationClip(string name, float length) { this.name = name; m_Length = length; }

        public float length { get { return m_Length; } }

        /// <summary>A copy of the events, ordered by time; setting replaces them.</summary>
        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); Sort(); }
        }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); Sort(); }

        internal List<AnimationEvent> EventList { get { return m_Events; } }

        void Sort() { m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    /// <summary>A named call at a clip time, with the parameters handed to its receiver.</summary>
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }

        public AnimationEvent() { }
    }
}

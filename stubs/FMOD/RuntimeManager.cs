// Stand-in for FMODUnity.RuntimeManager (FMOD for Unity): creates event instances and buses by path; nothing is loaded or heard.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>
    /// Every path is accepted as an event or bus (there are no banks); an empty path gives an invalid
    /// handle and a warning. GUIDs are derived from paths, so PathToGUID and CreateInstance(Guid) round-trip.
    /// </summary>
    public class RuntimeManager : MonoBehaviour
    {
        internal static readonly List<EventState> s_Instances = new List<EventState>();
        static readonly Dictionary<Guid, string> s_Paths = new Dictionary<Guid, string>();
        static readonly Dictionary<string, BusState> s_Buses = new Dictionary<string, BusState>();

        /// <summary>Host/test view: instances created and not yet released.</summary>
        public static EventInstance[] Instances
        {
            get { return s_Instances.ConvertAll(s => new EventInstance(s)).ToArray(); }
        }

        /// <summary>Host entry (between tests): forgets instances, buses and GUIDs.</summary>
        public static void ResetState() { s_Instances.Clear(); s_Paths.Clear(); s_Buses.Clear(); }

        public static Guid PathToGUID(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return Guid.Empty;
            using (MD5 md5 = MD5.Create())
            {
                Guid guid = new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(path)));
                s_Paths[guid] = path;
                return guid;
            }
        }

        public static EventInstance CreateInstance(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                Debug.LogWarning("FMOD: event not found: \"" + path + "\"");
                return default(EventInstance);
            }
            EventState state = new EventState { path = path };
            s_Instances.Add(state);
            return new EventInstance(state);
        }

        public static EventInstance CreateInstance(Guid guid)
        {
            string path;
            if (!s_Paths.TryGetValue(guid, out path))
            {
                Debug.LogWarning("FMOD: event not found: {" + guid + "}");
                return default(EventInstance);
            }
            return CreateInstance(path);
        }

        /// <summary>Creates, places, starts and releases an event.</summary>
        public static void PlayOneShot(string path, Vector3 position = default(Vector3))
        {
            EventInstance instance = CreateInstance(path);
            if (!instance.isValid()) return;
            instance.set3DAttributes(position.To3DAttributes());
            instance.start();
            instance.release();
        }

        /// <summary>The event's position follows the transform from now on.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            if (instance.m_State != null) instance.m_State.attachedTo = transform;
        }

        public static Bus GetBus(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                Debug.LogWarning("FMOD: bus not found: \"" + path + "\"");
                return default(Bus);
            }
            BusState state;
            if (!s_Buses.TryGetValue(path, out state)) s_Buses[path] = state = new BusState();
            return new Bus(state);
        }
    }
}

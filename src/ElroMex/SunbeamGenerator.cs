/*
 * Holds inspector settings for drawing sunbeams: a point count clamped to 4..8192, scales for
 * normal and small beams, posterize and power options, a colour gradient, texture and material,
 * plus far-raycast and debug toggles. Width, height, origin and direction are private state that
 * nothing here reads or writes.
 */
using UnityEngine.Rendering;
using Unity.Mathematics;
using Unity.Profiling;
using UnityEngine;

namespace ElroMex {
    public class SunbeamGenerator : MonoBehaviour {
        [SerializeField, Range(0, 255), Tooltip("0 = off")] private int m_Posterize;
        [SerializeField] private bool m_SmallBeams;
        [SerializeField] private bool m_UseFarRaycasts;
        [SerializeField] private Gradient m_Gradient;
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Material m_Material;

        [SerializeField, Range(4, 8192)] private int m_Points = 64;
        [SerializeField] private float m_Scale = 1f;
        [SerializeField] private float m_SmallBeamScale = 1f;

        [SerializeField, Range(1, 16), Tooltip("1 = off")] private int m_Pow = 1;
        private float m_Width;
        private float m_Height;

        private Vector2 m_Origin;
        private Vector2 m_Direction;

        [SerializeField] private bool m_DebugBeams;
    }
}

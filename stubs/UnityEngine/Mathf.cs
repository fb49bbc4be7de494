// Stand-in for UnityEngine.Mathf (engine math type): the float helpers src/ calls, computed with System.Math.
using System;

namespace UnityEngine
{
    /// <summary>Static float math helpers.</summary>
    public struct Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float InverseLerp(float a, float b, float value) { return a != b ? Clamp01((value - a) / (b - a)) : 0f; }

        /// <summary>
        /// When target equals current and maxDelta is negative, this stub returns current because
        /// Math.Sign gives 0; Unity's Mathf.Sign gives 1 for 0, so Unity returns current plus
        /// maxDelta.
        /// </summary>
        public static float MoveTowards(float current, float target, float maxDelta)
        {
            float d = target - current;
            return Math.Abs(d) <= maxDelta ? target : current + Math.Sign(d) * maxDelta;
        }
    }
}

// Stand-in for UnityEngine.Gizmos (engine editor drawing): holds the colour; draws nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

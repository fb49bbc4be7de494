// Stand-in for UnityEngine.ContactFilter2D (engine 2D physics): which hits and contacts a query or GetContacts keeps.
using System;

namespace UnityEngine
{
    /// <summary>Keeps triggers only with useTriggers, layers in layerMask with useLayerMask, normals in [min, max] degrees with useNormalAngle.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public bool useNormalAngle;
        public LayerMask layerMask;
        public float minNormalAngle;
        public float maxNormalAngle;

        public void SetLayerMask(LayerMask layerMask) { this.layerMask = layerMask; useLayerMask = true; }

        internal bool Accepts(Collider2D c)
        {
            return (useTriggers || !c.isTrigger) && (!useLayerMask || (layerMask.value & (1 << c.gameObject.layer)) != 0);
        }

        internal bool AcceptsNormal(Vector2 n)
        {
            if (!useNormalAngle) return true;
            float a = (float)(Math.Atan2(n.y, n.x) * (180.0 / Math.PI));
            if (a < 0f) a += 360f;
            return a >= minNormalAngle && a <= maxNormalAngle;
        }
    }
}

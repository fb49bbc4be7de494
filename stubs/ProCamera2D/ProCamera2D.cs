// Stand-in for Com.LuisPedroFonseca.ProCamera2D.ProCamera2D (ProCamera2D asset): keeps targets and offsets and centres the camera on its targets each LateUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// The camera controller. Each LateUpdate the x (y) of its transform becomes the influence-weighted
    /// mean of its targets' x (y) plus their offsets, plus OffsetX (OffsetY), in world units; z is kept.
    /// An axis whose influences sum to zero is left alone. No smoothing.
    /// </summary>
    public class ProCamera2D : MonoBehaviour
    {
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();
        public float OffsetX;
        public float OffsetY;

        static ProCamera2D s_Instance;

        public static bool Exists { get { return Instance != null; } }

        /// <summary>The live controller, or null when the scene has none.</summary>
        public static ProCamera2D Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    ProCamera2D[] all = FindObjectsOfType<ProCamera2D>();
                    s_Instance = all.Length > 0 ? all[0] : null;
                }
                return s_Instance != null ? s_Instance : null;
            }
        }

        internal override void EngineAwake() { if (s_Instance == null) s_Instance = this; }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f, float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            CameraTarget target = new CameraTarget
            {
                TargetTransform = targetTransform,
                TargetInfluenceH = targetInfluenceH,
                TargetInfluenceV = targetInfluenceV,
                TargetOffset = targetOffset
            };
            CameraTargets.Add(target);
            return target;
        }

        void LateUpdate()
        {
            float sumX = 0f, sumY = 0f, wX = 0f, wY = 0f;
            foreach (CameraTarget t in CameraTargets)
            {
                if (t == null || t.TargetTransform == null) continue;
                Vector3 p = t.TargetTransform.position;
                sumX += (p.x + t.TargetOffset.x) * t.TargetInfluenceH; wX += t.TargetInfluenceH;
                sumY += (p.y + t.TargetOffset.y) * t.TargetInfluenceV; wY += t.TargetInfluenceV;
            }
            Vector3 pos = transform.position;
            if (wX > 0f) pos.x = sumX / wX + OffsetX;
            if (wY > 0f) pos.y = sumY / wY + OffsetY;
            transform.position = pos;
        }
    }

    /// <summary>A followed transform with its horizontal and vertical influence and offset.</summary>
    [Serializable]
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1f;
        public float TargetInfluenceV = 1f;
        public Vector2 TargetOffset;
    }
}

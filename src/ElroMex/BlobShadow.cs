/*
 * Keeps a blob shadow on the ground under a Character. Instantiate clones a prefab and sets
 * parent, and Start places the shadow below that parent and registers it with UpdateManager. In
 * fixed update, a downward raycast runs only when the parent's height has changed, and the shadow
 * is set at the ground hit. In late update the shadow follows the parent's x and z and shrinks as
 * the parent rises. Once health reaches zero, it waits for the parent to land, fades out and
 * destroys itself; it also destroys itself once the parent is gone.
 */
using System.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace ElroMex
{
    public class BlobShadow : MonoBehaviour, UpdaterInterface
    {
        /// <summary>
        /// One hit buffer shared by every shadow. It is reset before each cast, so a miss leaves a
        /// default hit whose point is (0, 0).
        /// </summary>
        private static RaycastHit2D[] m_Result = new RaycastHit2D[1];
        private static int m_GroundLayerMask = 114689;

        public Character parent
        {
            get;
            set;
        }

        private Transform m_Transform
        {
            get;
            set;
        }

        /// <summary>
        /// Starts infinitely high, so the first fixed update always casts for the ground.
        /// </summary>
        private Vector2 m_LastPosition = new Vector2(0f, float.PositiveInfinity);
        private Coroutine m_FadeRoutine;
        private static BlobShadow m_Prefab
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the prefab from Resources on the first call and caches it for later calls. Start
        /// reads parent, so parent must be set before the new shadow's first frame.
        /// </summary>
        public static BlobShadow Instantiate(Character Parent)
        {
            if (m_Prefab == null)
            {
                m_Prefab = Resources.Load<BlobShadow>("BlobShadow");
            }

            BlobShadow blobShadow = GameObject.Instantiate(m_Prefab);
            blobShadow.parent = Parent;

            return blobShadow;
        }

        // UpdaterInterface
        public bool m_UseUpdate { get => false; }
        public bool m_UseFixedUpdate { get => true; }
        public bool m_UseLateUpdate { get => true; }

        private void Awake()
        {
            m_Transform = transform;
        }

        private void Start()
        {
            m_Transform.position = parent.transform.position + Vector3.down;
            UpdateManager.AddItem(this);
        }

        public void FixedUpdateMe()
        {
            // The shadow cannot outlive its character, so it removes itself.
            if (parent == null) { Destroy(gameObject); return; }

            var position = parent.Transform.position;

            // The raycast is skipped while the vertical movement stays under 0.01 units;
            // m_LastPosition is only updated when a cast runs.
            if (Mathf.Abs(m_LastPosition.y - position.y) >= 0.01f)
            {
                m_Result[0] = new RaycastHit2D();
                Physics2D.RaycastNonAlloc(position, Vector3.down, m_Result, 32f, m_GroundLayerMask);

                // Footing is limited to [-1, 1] and scaled by 0.45, then clamped to [-0.3, 0.45].
                // For example, -1 gives -0.45, which clamps to -0.3, while 0.5 gives 0.225.
                var footingOffset = (math.clamp(math.clamp(parent.Footing, -1, 1) * 0.45f, -0.3f, 0.45f));
                m_Transform.position = new Vector3(position.x, m_Result[0].point.y - 0.3f + footingOffset, 0f);
                m_LastPosition = position;
            }

            // The null check means the fade coroutine starts only once, even though health stays
            // at or below zero on later frames.
            if (parent.Health <= 0 && m_FadeRoutine == null) m_FadeRoutine = StartCoroutine(FadeOnDeath());
        }

        public void LateUpdateMe()
        {
            if (parent == null)
            {
                Destroy(gameObject);
            }
            else
            {
                var parentPos = parent.transform.position;

                if (parent.m_Grounded) m_Transform.position = new Vector3(parentPos.x, m_Transform.position.y, parentPos.z);
                else m_Transform.position = new Vector3(parentPos.x, m_Transform.position.y, parentPos.z);

                // Calculate scale
                var p = parent.transform.position;
                // Both axes equal 1 - |parentY - 1.25 - shadowY| / 8, clamped to [0, 1]. A parent
                // 5 units above the shadow gives 1 - 3.75/8 ≈ 0.53; the shadow vanishes at 9.25
                // units.
                var scale = new Vector3(Mathf.Clamp01(1 - (Mathf.Abs(p.y - 1.25f - m_Transform.position.y) / 8)), Mathf.Clamp01(1 - (Mathf.Abs(p.y - 1.25f - m_Transform.position.y) / 8)), 1);

                // Width also follows the character's body size, so wider bodies cast wider
                // shadows.
                scale.x *= parent.m_BodySize.x;

                m_Transform.localScale = scale;
            }
        }

        public void UpdateMe()
        {
        }

        private void OnEnable()
        {
            UpdateManager.AddItem(this);
        }

        private void OnDisable()
        {
            UpdateManager.RemoveItem(this);
        }

        /// <summary>
        /// Animates the blob shadow fading for when the character dies
        /// </summary>
        private IEnumerator FadeOnDeath()
        {
            // Wait until the character is on the ground
            yield return parent.YieldUntilGrounded;

            // Fade out
            var renderer = GetComponent<SpriteRenderer>();
            var color = renderer.color;
            float alpha = color.a;

            // t advances by real frame time, so alpha goes from its starting value to zero over
            // about one second.
            for (float t = 0.0f; t < 1f; t += Time.deltaTime)
            {
                renderer.color = new Color(color.r, color.g, color.b, Mathf.Lerp(alpha, 0.0f, t));
                yield return null;
            }

            Destroy(gameObject);
            yield break;
        }
    }
}

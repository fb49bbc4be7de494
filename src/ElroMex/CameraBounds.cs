using UnityEngine;

namespace ElroMex
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class CameraBounds : MonoBehaviour, UpdaterInterface
    {
        /// <summary>
        /// The first camera enabled becomes the instance. Later ones do not replace it until it is
        /// disabled.
        /// </summary>
        private static CameraBounds instance = null;
        public static CameraBounds Instance {
            get {
                return instance;
            }
            private set {
                instance = value;
            }
        }

        #region VARIABLES
        private Camera m_Camera;
        private Transform m_Transform;
        private Rect m_Rect;
        private float m_Size;

        public Rect Bounds
        {
            get
            {
                return CalcBounds();
            }
        }
        #endregion VARIABLES

        #region UNITY METHODS

        private void OnEnable()
        {
            if (Instance == null) Instance = this;
            m_Camera = GetComponent<Camera>();
            m_Transform = transform;

            UpdateManager.AddItem(this);
        }

        private void OnDisable()
        {
            if (Instance == this) Instance = null;

            UpdateManager.RemoveItem(this);
        }
        #endregion UNITY METHODS

        #region MANAGER METHODS

        public bool m_UseUpdate => true;
        public bool m_UseFixedUpdate => false;
        public bool m_UseLateUpdate => false;

        /// <summary>
        /// Runs every frame through UpdateManager. Contains and Intersects read the rect from the
        /// most recent update.
        /// </summary>
        public void UpdateMe() => CalcBounds();
        public void FixedUpdateMe() { }
        public void LateUpdateMe() { }
        #endregion MANAGER METHODS

        #region FUNCTIONS

        /// <summary>
        /// Calculates the on-screen boundaries for the camera.
        /// </summary>
        private Rect CalcBounds()
        {
            // The centre follows the transform on every call. The size is recomputed only when
            // orthographicSize changes, and the rect is then centred again around the camera.
            m_Rect.center = m_Transform.position;

            float orthographicSize = this.m_Camera.orthographicSize;

            if (m_Size == orthographicSize)
                return m_Rect;

            m_Size = orthographicSize;
            // For example, size 5 and aspect 16/9 give a 17.78 x 10 rect.
            m_Rect.size = new Vector2(orthographicSize * 2f * this.m_Camera.aspect, orthographicSize * 2f);
            m_Rect.center = m_Transform.position;

            return m_Rect;
        }

        /// <summary>
        /// Returns if a point is inside the bounds of the camera.
        /// </summary>
        public bool Contains(Vector2 point, float padding = 0f)
        {
            if (padding == 0f)
                return m_Rect.Contains(point);

            Vector2 pad = new Vector2(padding, padding);

            // Calculate rect from bounds
            Rect rect = new Rect(m_Rect.position - pad/2f, m_Rect.size + pad);
            
            return rect.Contains(point);
        }

        /// <summary>
        /// Checks if a 2D bounding box boundary intersects with the camera.
        /// </summary>
        public bool Intersects(Bounds bounds) => bounds.Intersects(new Bounds(m_Rect.center, m_Rect.size));

        #endregion FUNCTIONS

    }
}

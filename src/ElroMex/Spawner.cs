/*
 * Spawn point that tracks whether it lies within camera bounds and notifies subscribers when that
 * changes. While enabled it is registered with UpdateManager, but it rechecks visibility only one
 * frame in three. A shared counter spreads spawners across those three frame slots. New
 * subscribers get the current state at once, and leaving subscribers get false.
 */
using UnityEngine;

namespace ElroMex
{
    public class Spawner : MonoBehaviour, UpdaterInterface
    {
        protected static readonly uint STAGGER_RATE = 3;
        public Transform Transform { get; private set; }
        public bool IsVisible { get; private set; }
        public Vector2 Position => Transform.position;

        public delegate void VisibilityChange(Spawner spawner, bool visible);
        protected VisibilityChange Listeners { get; set; }
        protected uint m_UID;
        protected static uint m_UIDCounter;

        public virtual void Subscribe(VisibilityChange listener) 
        {
            Listeners += listener;
            // A disabled spawner reports not visible to a new subscriber.
            listener.Invoke(this, IsVisible && enabled);
        }

        public virtual void Unsubscribe(VisibilityChange listener) 
        {
            Listeners -= listener;
            listener.Invoke(this, false);
        }

        private void Awake() 
        {
            Transform = transform;
            // Slots are assigned 0, 1, 2, 0 and so on in creation order, and % keeps m_UID below
            // STAGGER_RATE.
            m_UID = m_UIDCounter++ % STAGGER_RATE;
        }

        private void OnEnable()
        {
            UpdateManager.AddItem(this);
            IsVisible = CheckVisiblity();
            Listeners?.Invoke(this, IsVisible);
        }

        private void OnDisable()
        {
            UpdateManager.RemoveItem(this);
        }

        /// <summary>
        /// Without a CameraBounds instance the result is Default, which is true, so the spawner
        /// counts as visible.
        /// </summary>
        private bool CheckVisiblity(bool Default = true) => CameraBounds.Instance?.Contains((Vector2)Transform.position, 12f) ?? Default;

        #region Updater
        public bool m_UseUpdate => true;
        public bool m_UseFixedUpdate => false;
        public bool m_UseLateUpdate => false;

        public void UpdateMe() 
        {
            if (UpdateManager.FrameCount % STAGGER_RATE == m_UID)
            {
                bool visibility = CheckVisiblity();
                // Subscribers hear only actual flips, not every recheck.
                if ((!IsVisible && visibility) || (IsVisible && !visibility))
                {
                    IsVisible = visibility;
                    Listeners?.Invoke(this, IsVisible);
                }
            }
        }

        public void FixedUpdateMe() {}
        public void LateUpdateMe() {}

        #endregion
    }
}

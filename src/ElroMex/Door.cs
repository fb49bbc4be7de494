/*
 * Runs a sprite door whose state is whether its BoxCollider2D is enabled: enabled blocks passage
 * and shows the shut sprite, while disabled shows the open sprite. Awake sets the starting state,
 * then ignores Toggle, Open, Shut and Interact for one second. Interact clears a key requirement
 * once the character holds enough keys, and otherwise toggles the door.
 */
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    public class Door : MonoBehaviour, IInteractable
    {
        private SpriteRenderer m_Renderer;
        private BoxCollider2D m_Collider;
        private GameObjectEntity m_GameObjectEntity;

        [SerializeField] private Sprite m_OpenSprite = default;
        [SerializeField] private Sprite m_ShutSprite = default;
        [SerializeField] private bool m_StartOpen = false;
        [SerializeField] private int m_RequiredKeys = 0;
        [SerializeField] private UnityEngine.Events.UnityEvent m_OnUnlock = default;

        [FMODUnity.EventRef] public string openDoor = "";
        [FMODUnity.EventRef] public string closeDoor = "";

        /// <summary>
        /// A shut door offers "Open Door" and an open one offers "Close Door", but any key
        /// requirement above zero overrides both.
        /// </summary>
        public string Label => m_RequiredKeys > 0 ? "Unlock Door" : (m_Collider.enabled? "Open Door" : "Close Door");

        private bool m_LockOnStart;

        private void Awake()
        {
            m_Renderer = GetComponent<SpriteRenderer>();
            m_Collider = GetComponent<BoxCollider2D>();
            m_GameObjectEntity = GetComponent<GameObjectEntity>();
            // Gives the linked entity a 3-unit interaction range, so the same object needs a
            // GameObjectEntity component.
            m_GameObjectEntity.EntityManager.AddComponentData(m_GameObjectEntity.Entity, new InteractableData
                                                              {
                                                                  Range = 3f
                                                              });
            // Start defaults
            if (m_StartOpen) Open(force:true);
            else Shut(force:true);
            // Delay unlock until things settle
            m_LockOnStart = true;
            // The lock is still false when the forced Open or Shut above runs, so the starting
            // state is applied. Invoke clears the lock after one second.
            Invoke(nameof(Unlock),1);
        }
        private void Unlock() => m_LockOnStart = false;

        public void Toggle()
        {
            if (m_LockOnStart) return;

            m_Collider.enabled = !m_Collider.enabled;
            if (m_Collider.enabled)
            {
                m_Renderer.sprite = m_ShutSprite;
                FMODUnity.RuntimeManager.PlayOneShot(closeDoor,transform.position);
            }
            else
            {
                m_Renderer.sprite = m_OpenSprite;
                FMODUnity.RuntimeManager.PlayOneShot(openDoor, transform.position);
            }
        }
        public void Open(bool force = false)
        {
            if (m_LockOnStart) return;

            bool wasClosed = m_Collider.enabled;
            m_Collider.enabled = false;
            // force applies the open sprite and sound even to a door that is already open, as
            // Awake does for m_StartOpen.
            if (wasClosed|force)
            {
                m_Renderer.sprite = m_OpenSprite;
                FMODUnity.RuntimeManager.PlayOneShot(openDoor, transform.position);
            }
        }
        public void Shut( bool force = false)
        {
            if (m_LockOnStart) return;

            bool wasOpen = !m_Collider.enabled;
            m_Collider.enabled = true;
            if (wasOpen | force)
            {
                m_Renderer.sprite = m_ShutSprite;
                // The close sound needs a real change from open to shut, so the forced shut in
                // Awake only sets the sprite and stays silent.
                if (wasOpen) FMODUnity.RuntimeManager.PlayOneShot(closeDoor, transform.position);
            }
        }

        public void Interact(Character character)
        {
            if (m_LockOnStart) return;

            if (m_RequiredKeys > 0)
            {
                // Keys are only compared here, not reduced. Unlocking fires m_OnUnlock but leaves
                // the door shut, so a later Interact toggles it.
                if (character.Keys >= m_RequiredKeys)
                {
                    m_RequiredKeys = 0;
                    m_OnUnlock?.Invoke();
                }
            }
            else Toggle();
        }
    }
}

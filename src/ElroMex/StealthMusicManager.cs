/*
 * Replaces the normal music while enabled: it stops MusicManager on enable and resumes it on
 * disable. Each late update ticks a FrameCounter, and work is done only when its throttled count
 * reads zero. On those frames it sets the emitter's PlayerDead parameter from the player's health
 * and counts entities whose TargetData points at the player's entity. If the entity manager was
 * not available at Start, it keeps asking the player again on these frames.
 */
using FMODUnity;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    public class StealthMusicManager : MonoBehaviour, UpdaterInterface
    {
        public PlayerController m_Player;
        public StudioEventEmitter m_Emitter;

        private Entity m_Entity;
        private EntityManager m_Manager;
        private FrameCounter m_Counter = new FrameCounter(15);

        public bool m_UseUpdate => false;
        public bool m_UseFixedUpdate => false;
        public bool m_UseLateUpdate => true;

        public void FixedUpdateMe()
        {
        }

        public void UpdateMe()
        {
        }

        private void Start() => m_Player.GetEntity(out m_Entity, out m_Manager);

        public void OnEnable()
        {
            UpdateManager.AddItem(this);
            MusicManager.Stop();
        }

        public void OnDisable()
        {
            UpdateManager.RemoveItem(this);
            MusicManager.Play();
        }

        public void LateUpdateMe()
        {
            if (m_Counter.ThrottledIncrementalCount == 0)
            {
                if (m_Player.isActiveAndEnabled) m_Emitter.SetParameter("PlayerDead", m_Player.Health > 0 ? 0 : 1);

                if (m_Manager != null)
                {
                    float enemiesChasing = 0;

                    // Scans every entity in the world. The Temp array is disposed before the
                    // method returns.
                    var entities = m_Manager.GetAllEntities(Allocator.Temp);
                    for (int i = 0; i < entities.Length; i++)
                    {
                        var entity = entities[i];
                        if (m_Manager.HasComponent<TargetData>(entity))
                        {
                            // Each entity targeting the player's entity adds one to the
                            // EnemiesChasing parameter.
                            if (m_Manager.GetComponentData<TargetData>(entity).Value == m_Entity) enemiesChasing++;
                        }
                    }

                    entities.Dispose();

                    m_Emitter.SetParameter("EnemiesChasing", enemiesChasing);
                }
                else if (m_Player.isActiveAndEnabled) m_Player.GetEntity(out m_Entity, out m_Manager);
            }
        }
    }
}

/*
 * Registers the bell as an entity carrying AlarmBellData and a LocationData of (-1, -1). When
 * Activate passes its cooldown, it plays the bell animation, records the time in MoraleSystem, and
 * half a second later wakes the assigned guard wave and sends it to the bell. Start must run
 * before ActivateGuards, which reads the LocationData back from the entity.
 */
using Unity.Entities;
using UnityEngine;

namespace ElroMex
{
    [RequireComponent(typeof(GameObjectEntity))]
    public class AlarmBell : MonoBehaviour
    {
        private GameObjectEntity m_GameObjectEntity;
        private readonly float m_MinimumTimeBetweenSounds = 10f;
        /// <summary>
        /// Starts at minus the cooldown so a first call at time 0 passes the check (0 - (-10) =
        /// 10).
        /// </summary>
        private float m_LastSounded = -10f;

        [SerializeField] private Animator m_Animator;
        [SerializeField] private WaveManager m_GuardsToAnswerAlarm;

        private void Start()
        {
            m_GameObjectEntity = GetComponent<GameObjectEntity>(); 
            m_GameObjectEntity.EntityManager.AddComponentData<AlarmBellData>(m_GameObjectEntity.Entity, new AlarmBellData());
            m_GameObjectEntity.EntityManager.AddComponentData<LocationData>(m_GameObjectEntity.Entity, new LocationData(-1, -1));
        }

        public void Activate(bool force = false)
        {
            float time = Time.time;
            // Calls within 10 seconds of the last sounding do nothing unless forced; a forced call
            // still resets the timer.
            if (force || time - m_LastSounded >= m_MinimumTimeBetweenSounds)
            {
                m_Animator?.SetTrigger("trigger");
                if (m_GuardsToAnswerAlarm != null)
                    Invoke("ActivateGuards", 0.5f);
                MoraleSystem.m_LastAlarmSounded = m_LastSounded = time;
            }
        }

        void ActivateGuards()
        {
            if (!m_GuardsToAnswerAlarm.gameObject.activeSelf)
                m_GuardsToAnswerAlarm.gameObject.SetActive(true);
            if (!m_GuardsToAnswerAlarm.enabled)
                m_GuardsToAnswerAlarm.enabled = true;
            // When StartOnWake is set, the wave is only activated and enabled here and is given no
            // objective.
            if (!m_GuardsToAnswerAlarm.StartOnWake)
                m_GuardsToAnswerAlarm.Begin(new ObjectiveData { Distance = 5f, Position = (Vector2)transform.position, Location = m_GameObjectEntity.EntityManager.GetComponentData<LocationData>(m_GameObjectEntity.Entity), Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.CLEAR_ALERT | OBJECTIVETYPE.PATROL_POSITION | OBJECTIVETYPE.BREAK_IF_AGGRO});
        }
    }
}

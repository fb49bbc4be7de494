/*
 * Spawns enemy groups on a fixed-step timer at spawn points that report themselves not visible.
 * Each MobSpawner in m_MobSpawner keeps its own countdown and tells FixedUpdateMe when its group
 * is due. Due groups are queued, and at most one group is instantiated per fixed step. Spawner
 * visibility callbacks keep m_ActiveSpawners limited to off-screen points. A random pick of left,
 * nearest or right decides where the group appears. Start must run before the first FixedUpdateMe,
 * because Evaluate reads the target that Start stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElroMex
{
    public class SpawnManager : MonoBehaviour, UpdaterInterface
    {
        [Flags]
        public enum SPAWN_OPTIONS
        {
            START_TIME = 1,
            REPEAT_TIME = 4,
            REFILL_UNIT = 8,
            ON_TRANSFORM = 16,
            HUMAN_FORM = 32,
            MONSTER_FORM = 64,
            ALERT_STATE = 128,
            CONDITION = 256
        }

        [Serializable]
        public struct MobSpawner
        {
            public GameObject[] enemies;
            public SPAWN_OPTIONS options;
            public float timeUntilStart;
            public float repeatTime;
            public float repeatDecay;
            private float time;
            private float repeat;
            private Character target;
            private int lastLoadout;

            /// <summary>
            /// True when any bit of b is set in a, so passing a single flag tests just that option.
            /// </summary>
            private bool Flag(SPAWN_OPTIONS a, SPAWN_OPTIONS b) => (a & b) > 0;

            public void Start(Character target)
            {
                // Without START_TIME the tiny countdown ends on the first Evaluate that passes the
                // filters, since any deltaTime above 0.001 crosses zero.
                if (Flag(options, SPAWN_OPTIONS.START_TIME)) time = timeUntilStart;
                else time = 0.001f;
                repeat = repeatTime;
                this.target = target;
            }
            public bool Evaluate(int limit, float deltaTime)
            {
                // Form filters return before the timer moves, so a countdown pauses while the
                // loadout is wrong. MONSTER_FORM and ON_TRANSFORM need a loadout other than 0, and
                // HUMAN_FORM needs loadout 0.
                if (
                        (Flag(options, SPAWN_OPTIONS.MONSTER_FORM) && target.CurrentLoadout == 0) ||
                        ((Flag(options, SPAWN_OPTIONS.ON_TRANSFORM) && target.CurrentLoadout == 0)) ||
                        (Flag(options, SPAWN_OPTIONS.HUMAN_FORM) && target.CurrentLoadout != 0)
                    ) return false;

                // The whole group must fit under the limit. With limit 10, 8 alive and 3 enemies,
                // the total of 11 exceeds 10 and the timer holds.
                if (!(Enemy.AliveCount + enemies.Length <= limit)) return false;

                if (time > 0f)
                {
                    time -= deltaTime;
                    // Returns true only on the step where the countdown crosses zero.
                    if (time <= 0f) return true;
                }
                else if (
                        Flag(options, SPAWN_OPTIONS.REPEAT_TIME)
                        && repeat > 0f
                    )
                {
                    // The reload takes one step that returns false. With repeatTime 10 and
                    // repeatDecay 2 the gaps are 10, 8, 6, 4 and 2, after which repeat is 0 and
                    // the spawns stop.
                    time = repeat;
                    repeat -= repeatDecay;
                }
                return false;
            }
        }

        public int m_MaxLiveEnemies;
        public Character m_Target;
        public MobSpawner[] m_MobSpawner;
        public Spawner[] m_SpawnLocation;

        private readonly Queue<MobSpawner> m_SpawnQueue = new Queue<MobSpawner>(8);
        private readonly List<Spawner> m_ActiveSpawners = new List<Spawner>(8);
        private readonly List<int> m_SortedSpawnIndex = new List<int>(8);

        public bool m_UseUpdate => false;
        public bool m_UseFixedUpdate => true;
        public bool m_UseLateUpdate => false;

        public void FixedUpdateMe()
        {
            var elapsed = Time.fixedDeltaTime;
            // Are any mobs ready to spawn
            for (int i = 0; i < m_MobSpawner.Length; i++)
            {
                // Indexing the array mutates the stored struct in place. Enqueue stores a copy,
                // and only its enemies array is read later.
                if (m_MobSpawner[i].Evaluate(m_MaxLiveEnemies, elapsed))
                    m_SpawnQueue.Enqueue(m_MobSpawner[i]);

            }
            // There can be only one
            if (m_SpawnQueue.Count > 0 && m_ActiveSpawners.Count > 0)
            {
                // Integer Random.Range excludes its upper bound, so the result is -1, 0 or 1.
                int sectionIndex = UnityEngine.Random.Range(-1, 2);
                Spawner spawner = null;
                GameObject[] enemies;
                switch (sectionIndex)
                {
                    case -1: // Left Spawn Points
                        m_SortedSpawnIndex.Clear();
                        for (int i = 0; i < m_ActiveSpawners.Count; i++)
                            if (m_ActiveSpawners[i].Position.x <= m_Target.Transform.position.x)
                                m_SortedSpawnIndex.Add(i);

                        // If no spawner is on this side, spawner stays null and the fallback below
                        // picks one.
                        if (m_SortedSpawnIndex.Count > 0)
                            spawner = m_ActiveSpawners[m_SortedSpawnIndex[UnityEngine.Random.Range(0, m_SortedSpawnIndex.Count)]];
                        break;
                    case 0: // Nearest Spawn Point
                        float distance = float.MaxValue;
                        for (int i = 0; i < m_ActiveSpawners.Count; i++)
                        {
                            // Nearest ignores side, and with a non-empty list it always picks a
                            // spawner.
                            float checkDist = Vector2.Distance(m_ActiveSpawners[i].Position, m_Target.Transform.position);
                            if (checkDist < distance)
                            {
                                distance = checkDist;
                                spawner = m_ActiveSpawners[i];
                            }
                        }
                        break;
                    case 1: // Right Spawn Points
                        m_SortedSpawnIndex.Clear();
                        for (int i = 0; i < m_ActiveSpawners.Count; i++)
                            if (m_ActiveSpawners[i].Position.x >= m_Target.Transform.position.x)
                                m_SortedSpawnIndex.Add(i);

                        if (m_SortedSpawnIndex.Count > 0)
                            spawner = m_ActiveSpawners[m_SortedSpawnIndex[UnityEngine.Random.Range(0, m_SortedSpawnIndex.Count)]];
                        break;
                }
                // Fall back to a random active spawner
                if (spawner == null) spawner = m_ActiveSpawners[UnityEngine.Random.Range(0, m_ActiveSpawners.Count)];

                // Only one queued group is handled per step. The rest stay queued and also wait
                // while no spawner is active.
                enemies = m_SpawnQueue.Dequeue().enemies;
                for (int i = 0; i < enemies.Length; i++)
                {
                    // Each prefab needs an Enemy component on itself or on a child.
                    var enemy = Instantiate(enemies[i], spawner.transform.position, Quaternion.identity).GetComponentInChildren<Enemy>();
                    enemy.UpdateEntityData(new BerserkData());
                    if (m_Target != null)
                        enemy.SetTarget(m_Target);
                }
            }
        }
        public void LateUpdateMe() { }
        public void UpdateMe() { }

        private void OnEnable()
        {
            UpdateManager.AddItem(this);
            for (int i = 0; i < m_SpawnLocation.Length; i++)
                m_SpawnLocation[i].Subscribe(OnUpdate);
        }
        private void OnDisable()
        {
            UpdateManager.RemoveItem(this);
            for (int i = 0; i < m_SpawnLocation.Length; i++)
                m_SpawnLocation[i].Unsubscribe(OnUpdate);
        }
        private void OnUpdate(Spawner spawner, bool isVisible)
        {
            // Points reported not visible are added and visible ones removed. The Contains check
            // keeps each spawner in the list only once.
            bool found = m_ActiveSpawners.Contains(spawner);
            // Spawn out of view
            if (!isVisible && !found)
                m_ActiveSpawners.Add(spawner);
            // Off screen turning on
            if (isVisible & found)
                m_ActiveSpawners.Remove(spawner);
        }

        private void Start()
        {
            for (int i = 0; i < m_MobSpawner.Length; i++)
            {
                m_MobSpawner[i].Start(m_Target);
            }
        }
    }
}

/*
 * Spawns enemies in waves near a target character, preferring spawn points off camera. SpawnWaves
 * runs each wave in order, and each wave's Spawn ends only when its enemies counted towards
 * completion are dead. After each wave, OnWaveComplete fires with the number of finished waves.
 * Once all waves have spawned, it waits until every enemy of every wave is dead, then raises
 * OnAllWavesComplete. Enabled managers sit in the static Instances list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ElroMex
{
    public class WaveManager : MonoBehaviour
    {
        [SerializeField] private Character m_Target;
        [SerializeField] private Spawner[] m_SpawnLocation;
        [SerializeField] private bool m_StartImmedietely = true;
        public bool TrackOnHUD => m_TrackOnHUD;
        public bool StartOnWake => m_StartImmedietely;
        public WaveCompleteEvent OnWaveComplete => m_OnWaveComplete;
        public CompleteEvent OnAllWavesComplete => m_OnAllWavesComplete;
        [SerializeField] private Wave[] m_Waves;
        [SerializeField] private WaveCompleteEvent m_OnWaveComplete;
        [SerializeField] private CompleteEvent m_OnAllWavesComplete;
        [SerializeField] private bool m_TrackOnHUD;
        private readonly Queue<Wave> m_SpawnQueue = new Queue<Wave>(8);
        private readonly List<Spawner> m_ActiveSpawners = new List<Spawner>(8);
        /// <summary>
        /// Scratch list of spawner indexes shared by all waves' Spawn calls; it is cleared before
        /// each use.
        /// </summary>
        private readonly List<int> m_SortedSpawnIndex = new List<int>(8);

        public static List<WaveManager> Instances { get; private set; } = new List<WaveManager>(2);

        #region Tracking
        private void OnEnable()
        {
            Instances.Add(this);
        }

        private void OnDisable()
        {
            Instances.Remove(this);
        }

        [System.Serializable]
        public class WaveCompleteEvent : UnityEvent<int> { }
        [System.Serializable]
        public class CompleteEvent : UnityEvent { }

        /// <summary>
        /// Keeps m_ActiveSpawners holding the spawners last reported off camera, without
        /// duplicates; the signature matches Spawner.VisibilityChange.
        /// </summary>
        private void OnUpdate(Spawner spawner, bool isVisible)
        {
            var containsSpawner = m_ActiveSpawners.Contains(spawner);
            if (!isVisible && !containsSpawner) m_ActiveSpawners.Add(spawner);
            if (isVisible && containsSpawner) m_ActiveSpawners.Remove(spawner);
        }
        #endregion

        private void Start()
        {
            if (StartOnWake) Begin();
        }

        public void Begin() => StartCoroutine(SpawnWaves());

        /// <summary>
        /// Gives every wave the same objective, which each enemy they spawn then receives.
        /// </summary>
        public void Begin(ObjectiveData objective) 
        {
            for (int i = 0; i < m_Waves.Length; i++) m_Waves[i].Objective = objective;
            Begin();
        }

        System.Collections.IEnumerator SpawnWaves()
        {
            // Reports 0 before any wave and i + 1 after each, so three waves give 0, 1, 2, 3.
            m_OnWaveComplete?.Invoke(0);
            for (int i = 0; i < m_Waves.Length; i++)
            {
                yield return m_Waves[i].Spawn(m_Target, m_SpawnLocation, m_SortedSpawnIndex);
                m_OnWaveComplete?.Invoke(i + 1);
            }

            // Waits for each wave's remaining enemies in turn, including uncounted ones, so
            // OnAllWavesComplete fires only after every spawned enemy's OnDeath.
            for (int i = 0; i < m_Waves.Length; i++) yield return m_Waves[i].Complete();
            m_OnAllWavesComplete?.Invoke();
        }

        [System.Serializable]
        public class Wave
        {
            [System.Serializable]
            public struct Unit 
            {
                public GameObject[] characters;
                [Tooltip("Berserk units always know where the player is.")]
                public bool berserk;
                [Tooltip("If this unit should be alert, how long should they be alert for? (in seconds)")]
                public float alert;
                [Tooltip("How many seconds should we wait after the wave starts before we spawn this unit?")]
                public float delayInSeconds;
                [Tooltip("Do the enemies in this unit have to be killed for wave completion?")]
                public bool countedTowardsWaveCompletion;
            }

            public Unit[] units;

            /// <summary>
            /// minimumCount tracks living enemies that must die before Spawn finishes, and
            /// totalCount tracks all of them. Both rise as units spawn and fall on each OnDeath.
            /// </summary>
            int minimumCount = 0;
            int totalCount = 0;

            /// <summary>
            /// Setting this marks the wave, so every enemy it spawns receives the objective.
            /// </summary>
            public ObjectiveData Objective 
            {
                get => objective;
                set	
                {
                    objective = value;
                    hasObjective = true;
                }
            }
            ObjectiveData objective;
            bool hasObjective = false;

            /// <summary>
            /// Units spawn in array order. Each unit's delay counts from the previous unit's spawn,
            /// so delays add up; for example, delays 2 and 3 place the second unit 5 seconds in.
            /// </summary>
            public System.Collections.IEnumerator Spawn(Character target, Spawner[] spawnLocation, List<int> sorter)
            {
                for (int i = 0; i < units.Length; i++)
                {
                    if (units[i].delayInSeconds > 0f)
                        yield return new WaitForSeconds(units[i].delayInSeconds);

                    // Random.Range's int maximum is exclusive, so -1, 0 and 1 are equally likely:
                    // left of the target, either side, or right.
                    int direction = Random.Range(-1, 2);
                    Spawner spawner = null;
                    switch (direction)
                    {
                        case -1:
                            sorter.Clear();
                            // The candidates are off-camera spawners at or left of the target's x.
                            for (int j = 0; j < spawnLocation.Length; j++) if (spawnLocation[j].Position.x <= target.Transform.position.x && !spawnLocation[j].IsVisible) sorter.Add(j);
                            // With several candidates the nearest wins. For example, with the
                            // target at x 0 and hidden spawners at x -2 and -5 on the same y, the
                            // one at -2 is chosen.
                            if (sorter.Count > 1)
                            {
                                float min = float.MaxValue;
                                for (int j = 0; j < sorter.Count; j++)
                                {
                                    float distance = Vector2.Distance(spawnLocation[sorter[j]].Position, target.Transform.position);
                                    if (distance < min)
                                    {
                                        min = distance;
                                        spawner = spawnLocation[sorter[j]];
                                    }
                                }
                            }
                            else if (sorter.Count > 0) spawner = spawnLocation[sorter[0]];
                            if (spawner != null) break;
                            // With no hidden spawner on this side, control falls through to the
                            // nearest hidden spawner on either side.
                            goto default;
                        case 1:
                            sorter.Clear();
                            // Mirror of the left case, for spawners at or right of the target's x.
                            for (int j = 0; j < spawnLocation.Length; j++) if (spawnLocation[j].Position.x >= target.Transform.position.x && !spawnLocation[j].IsVisible) sorter.Add(j);
                            if (sorter.Count > 1)
                            {
                                float min = float.MaxValue;
                                for (int j = 0; j < sorter.Count; j++)
                                {
                                    float distance = Vector2.Distance(spawnLocation[sorter[j]].Position, target.Transform.position);
                                    if (distance < min)
                                    {
                                        min = distance;
                                        spawner = spawnLocation[sorter[j]];
                                    }
                                }
                            }
                            else if (sorter.Count > 0) spawner = spawnLocation[sorter[0]];
                            if (spawner != null) break;
                            goto default;
                        // A direction of 0 lands here directly.
                        default:
                            float minDistance = float.MaxValue;
                            for (int j = 0; j < spawnLocation.Length; j++)
                            {
                                if (spawnLocation[j].IsVisible) continue;
                                float distance = Vector2.Distance(spawnLocation[j].Position, target.Transform.position);
                                if (distance < minDistance)
                                {
                                    minDistance = distance;
                                    spawner = spawnLocation[j];
                                }
                            }
                            break;
                    }

                    // When every spawner is visible, a random one is used even though it is on
                    // camera.
                    if (spawner == null) { Debug.LogWarning("No preferred spawn location found, choosing at random."); spawner = spawnLocation[Random.Range(0, spawnLocation.Length)]; }

                    // Counts rise before instantiating, so a prefab without an Enemy can be
                    // subtracted right away.
                    if (units[i].countedTowardsWaveCompletion) minimumCount += units[i].characters.Length;
                    totalCount += units[i].characters.Length;
                    for (int j = 0; j < units[i].characters.Length; j++)
                    {
                        var unit = units[i];
                        // The Enemy may sit on a child of the prefab root.
                        Enemy enemy = GameObject.Instantiate(units[i].characters[j], spawner.transform.position, Quaternion.identity).GetComponentInChildren<Enemy>();
                        if (enemy != null)
                        {
                            if (unit.berserk) 
                            {
                                enemy.UpdateEntityData(new BerserkData());
                                if (target != null) enemy.SetTarget(target);
                                enemy.SetLoadout(1, false);
                            }
                            if (unit.alert > 0) enemy.UpdateEntityData(new AlertStateData(){ Duration = unit.alert });
                            if (hasObjective) enemy.UpdateEntityData(Objective);
                            // The lambdas capture this wave, so each death lowers the counters of
                            // the wave that spawned it.
                            if (unit.countedTowardsWaveCompletion) enemy.OnDeath += c => minimumCount--;
                            enemy.OnDeath += c => totalCount--;
                        }
                        else
                        {
                            // A prefab without an Enemy still counts as dead.
                            if (unit.countedTowardsWaveCompletion) minimumCount--;
                            totalCount--;
                        }
                        // One character is instantiated per frame.
                        yield return null;
                    }
                    spawner = null;
                }

                // A wave with no counted units finishes as soon as its last unit has spawned.
                yield return new WaitUntil(() => minimumCount <= 0);
            }

            public System.Collections.IEnumerator Complete() 
            {
                // With nothing left alive it still yields one frame before finishing.
                if (totalCount <= 0) yield return null;
                else yield return new WaitUntil(() => totalCount <= 0);
            }
        }
    }
}

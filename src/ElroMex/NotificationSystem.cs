/*
 * Turns sound notification entities into guard reactions and counts down alert and terror timers.
 * Each sound is checked against every guard that has no target. A guard the sound reaches gets the
 * last known location, a 10-second alert, an investigation objective and an overhead icon. Across
 * all guards, a speech line plays no more than once every 2 seconds. Sound entities are destroyed
 * after their pass, and structural changes are deferred through PostUpdateCommands.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace ElroMex
{
	[UpdateAfter(typeof(EntityUpdater))]
	public class NotificationSystem : ComponentSystem
	{
		/// <summary>
		/// Speech cooldown in seconds, clamped at 0 so that the exact == 0 test below can be met.
		/// </summary>
		private float m_LastSpeechPlayedInSeconds;
		/// <summary>
		/// Guards a sound has reached this frame; emptied at the start of each update.
		/// </summary>
		private readonly System.Collections.Generic.HashSet<Entity> m_Reached = new System.Collections.Generic.HashSet<Entity>();

		protected override void OnUpdate()
		{
			var deltaTime = Time.deltaTime;
			m_LastSpeechPlayedInSeconds = math.max(m_LastSpeechPlayedInSeconds - deltaTime, 0);

			// Update Sound Notifications; a guard reacts to the first sound that reaches it in a
			// frame only.
			m_Reached.Clear();
			for (int i = 0; i < m_SoundGroup.Length; i++)
			{
				var data = m_SoundGroup.SoundNotificationData[i];

				// Target available units within data.Range.
				for (int j = 0; j < m_NeedTargetGroup.Length; j++)
				{
					bool CheckDistance()
					{
						// Same-team sounds count only when flagged SUSPICIOUS; range is a strict <
						// on xy from the sound's last known position.
						if (data.Team != m_NeedTargetGroup.TeamData[j].Value ||
							data.Flags.HasFlag(SoundNotificationData.FLAGS.SUSPICIOUS))
						{
							float2 last = data.LastKnownLocation.Position;
							var current = m_NeedTargetGroup.PositionData[j];
							return math.distance(last, current.Value.xy) < data.Range;
						}
						return false;
					}

					// CheckDistance runs first so that only guards actually in range are recorded
					// in m_Reached; with the operands swapped, an out-of-range sound would still
					// mark the guard and block a later sound that does reach it.
					if (CheckDistance() && m_Reached.Add(m_NeedTargetGroup.Entities[j]))
					{
						var entity = m_NeedTargetGroup.Entities[j];

						// Structural changes are deferred to PostUpdateCommands, so HasComponent
						// sees the state from the start of the frame; that is why a second sound
						// in the same frame is not let through to choose Add again.
						if (EntityManager.HasComponent<LastKnownTargetLocationData>(entity))
						{
							PostUpdateCommands.SetComponent(entity, data.LastKnownLocation);
						}
						else
						{
							PostUpdateCommands.AddComponent(entity, data.LastKnownLocation);
						}

						string speech;
						// A guard already on alert gets the seeking line and a fresh one gets the
						// investigate line; either way the alert is reset to 10 seconds.
						if (EntityManager.HasComponent<AlertStateData>(entity))
						{
							PostUpdateCommands.SetComponent(entity, new AlertStateData { Duration = 10 });
							speech = "event:/NPC/Speech/NPC_Speech_Seeking";
						}
						else
						{
							PostUpdateCommands.AddComponent(entity, new AlertStateData { Duration = 10 });
							speech = "event:/NPC/Speech/NPC_Speech_Investigate";
						}

						if (EntityManager.HasComponent<ObjectiveData>(entity))
						{
							var objective = EntityManager.GetComponentData<ObjectiveData>(entity);
							// Only PROGRESSIVE objectives are replaced, and any other objective is
							// left as it is; the new struct resets fields not set here, such as
							// Entity and Duration, to their defaults.
							if (objective.Type.HasFlag(OBJECTIVETYPE.PROGRESSIVE) == true)
							{
								PostUpdateCommands.SetComponent(entity, new ObjectiveData()
								{
									Distance = 2.0f,
									Location = data.LastKnownLocation.Location,
									Position = data.LastKnownLocation.Position,
									Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.BREAK_IF_AGGRO | OBJECTIVETYPE.PROGRESSIVE
								});
							}
						}
						else
						{
							PostUpdateCommands.AddComponent(entity, new ObjectiveData()
							{
								Distance = 2.0f,
								Location = data.LastKnownLocation.Location,
								Position = data.LastKnownLocation.Position,
								Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.BREAK_IF_AGGRO | OBJECTIVETYPE.PROGRESSIVE
							});
						}

						// Spawn  the suspicion icon above NPC.
						m_NeedTargetGroup.EnemyData[j].SpawnOverhead(10, true);

						if (m_LastSpeechPlayedInSeconds == 0)
						{
							m_NeedTargetGroup.EnemyData[j].EVENT_PLAY_AUDIO(new FMODAudioEvent.Data()
							{
								attached = true,
								eventName = speech
							});
							// Setting 2 blocks speech from every guard until 2 seconds of
							// deltaTime have been subtracted.
							m_LastSpeechPlayedInSeconds = 2;
						}
					}
				}

				// Destroyed whether or not any guard heard it.
				PostUpdateCommands.DestroyEntity(m_SoundGroup.Entities[i]);
			}

			// Update Alert Status
			for (int i = 0; i < m_AlertExpiringGroup.Length; i++)
			{
				var data = m_AlertExpiringGroup.AlertData[i];
				var newDuration = data.Duration - deltaTime;
				if (newDuration <= 0)
				{
					PostUpdateCommands.RemoveComponent<AlertStateData>(m_AlertExpiringGroup.Entities[i]);
				}
				else
				{
					// Written in place; an alert refreshed during this update by a deferred
					// SetComponent still ends at 10, because command playback comes after this
					// write.
					m_AlertExpiringGroup.AlertData[i] = new AlertStateData
					{
						Duration = newDuration
					};
				}
			}

			// Update Terrified Status
			for (int i = 0; i < m_TerrifiedExpiringGroup.Length; i++)
			{
				var data = m_TerrifiedExpiringGroup.TerrifiedData[i];
				// E.g. a 15-second terror at 0.02 s per update lasts 750 updates; unlike alerts,
				// it keeps counting down while a target is held.
				var newDuration = data.Duration - deltaTime;
				if (newDuration <= 0)
				{
					PostUpdateCommands.RemoveComponent<TerrifiedData>(m_TerrifiedExpiringGroup.Entities[i]);
				}
				else
				{
					m_TerrifiedExpiringGroup.TerrifiedData[i] = new TerrifiedData
					{
						Duration = newDuration
					};
				}
			}
		}

		struct NeedTargetGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			[ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
			[ReadOnly] public ComponentArray<Enemy> EnemyData;
			[ReadOnly] public SubtractiveComponent<TargetData> filter2;
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter3;
		}
		
		struct SoundGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<SoundNotificationData> SoundNotificationData;
		}

		struct AlertExpiringGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			public ComponentDataArray<AlertStateData> AlertData;
			/// <summary>
			/// Entities with TargetData are excluded, so alert timers stop counting while a target
			/// is held.
			/// </summary>
			[ReadOnly] public SubtractiveComponent<TargetData> filter1;
		}
		
		struct TerrifiedExpiringGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			public ComponentDataArray<TerrifiedData> TerrifiedData;
		}
		
		[Inject] NeedTargetGroup m_NeedTargetGroup;
		[Inject] SoundGroup m_SoundGroup;
		[Inject] AlertExpiringGroup m_AlertExpiringGroup;
		[Inject] TerrifiedExpiringGroup m_TerrifiedExpiringGroup;
	}
}

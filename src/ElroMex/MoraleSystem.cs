/*
 * Drives morale-based reactions each update. Terrified entities that have no objective are sent
 * either to the nearest alarm bell or to a random navigation tile. Then every pending morale event
 * adjusts morale, may terrify its targets or its owner, and is destroyed. Added components and new
 * event entities go through PostUpdateCommands, so they take effect only after the update. With no
 * alarm bell present the whole update returns early, so pending events also wait.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace ElroMex
{
	public class MoraleSystem : ComponentSystem
	{
		/// <summary>
		/// Starting at -20 makes the 20-second gap below hold as soon as Time.time exceeds 0.
		/// </summary>
		public static float m_LastAlarmSounded = -20f;

		protected override void OnUpdate()
		{
			if (m_AlarmGroup.Length == 0)
				return;

			// Ends as the number of objectives whose Type has RAISE_ALARM; e.g. 5 objectives with
			// 3 lacking it gives 2.
			var count = m_ObjectiveGroup.Length;
			for (int i = 0; i < m_ObjectiveGroup.Length; i++)
				if ((m_ObjectiveGroup.ObjectiveData[i].Type & OBJECTIVETYPE.RAISE_ALARM) == 0)
					count--;

			var time = Time.time;
			if (time - m_LastAlarmSounded > 20f && count <= 2)
			{
				// count rises with each assignment, so no more than three alarm-raising objectives
				// exist at once; from count 2 only one more terrified entity is sent. Skipped
				// entities keep TerrifiedData and no objective, so they remain in the group on the
				// next update.
				for (int i = 0; i < m_TerrifiedGroup.Length && count <= 2; i++)
				{
					var closestAlarm = 0;
					var minDistance = float.MaxValue;

					for (int j = 0; j < m_AlarmGroup.Length; j++)
					{
						var dist = math.distance(m_TerrifiedGroup.PositionData[i].Value, m_AlarmGroup.PositionData[j].Value);

						if (minDistance > dist)
						{
							minDistance = dist;
							closestAlarm = j;
						}
					}

					if (EntityManager.HasComponent<ObjectiveData>(m_TerrifiedGroup.Entities[i]) == false)
					{
						PostUpdateCommands.AddComponent(m_TerrifiedGroup.Entities[i], new ObjectiveData
						{
							Distance = 2f,
							Location = m_AlarmGroup.LocationData[closestAlarm],
							Position = m_AlarmGroup.PositionData[closestAlarm].Value.xy,
							Entity = m_AlarmGroup.Entities[closestAlarm],
							Duration = 1,
							Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.THINK | OBJECTIVETYPE.RAISE_ALARM | OBJECTIVETYPE.CLEAR_TERROR
						});

						EntityManager.GetComponentObject<Enemy>(m_TerrifiedGroup.Entities[i])?.SpawnOverhead(9, true);
						count++;
					}
				}
			}
			else
			{
				// Reached whenever the alarm timer or the count test fails. Random.Range with ints
				// excludes the upper bound, so both indices stay below their Count.
				for (int i = 0; i < m_TerrifiedGroup.Length; i++)
				{
					var platforms = NavigationDataGenerator.instance.Platforms;
					var platformIndex = UnityEngine.Random.Range(0, platforms.Count);
					var platform = platforms[platformIndex];
					var tile = platform.tiles[UnityEngine.Random.Range(0, platform.tiles.Count)];
					var location = new LocationData { platformId = platformIndex, tileId = tile.index};
						
					PostUpdateCommands.AddComponent(m_TerrifiedGroup.Entities[i], new ObjectiveData
					{
						Distance = 5f,
						Location = location,
						Position = tile.point,
						Entity = m_TerrifiedGroup.Entities[i],
						IntValue = 90,
						Type = OBJECTIVETYPE.GOTO | OBJECTIVETYPE.CLEAR_TERROR | OBJECTIVETYPE.BREAK_IF_MORALE_RESTORED
					});

					EntityManager.GetComponentObject<Enemy>(m_TerrifiedGroup.Entities[i])?.SpawnOverhead(13, true);
				}
			}

			for (int i = 0; i < m_EventGroup.Length; i++)
			{
				var data = m_EventGroup.Data[i];
				var condition = data.Condition;
				// OPPOSING_TEAM wins over SHARE_TEAM: shareTeam is true only with SHARE_TEAM
				// alone, which targets the event's own team, while any OPPOSING_TEAM event hits
				// only other teams.
				var affectsOthers = (condition & MoraleEventData.CONDITION.OPPOSING_TEAM) != 0 || (condition & MoraleEventData.CONDITION.SHARE_TEAM) != 0;
				var shareTeam = (condition & MoraleEventData.CONDITION.OPPOSING_TEAM) == 0 && (condition & MoraleEventData.CONDITION.SHARE_TEAM) != 0;
				if (affectsOthers == true)
				{
					for (int j = 0; j < m_MoraleGroup.Length; j++)
					{
						if ((data.Team == m_MoraleGroup.TeamData[j].Value) == shareTeam)
						{
							// With NEED_LOS the reach is the target's own sight distance instead
							// of the event range; distance is measured on xy only.
							var distanceCheck = (condition & MoraleEventData.CONDITION.NEED_LOS) != 0 ? m_MoraleGroup.SightData[j].distance : data.Range;
							if (!(math.distance(data.Position, m_MoraleGroup.PositionData[j].Value.xy) <= distanceCheck))
								continue;

							var targetMorale = m_MoraleGroup.MoraleData[j];
							// Capped at 100 only; unlike the aura system, there is no floor at 0
							// here.
							targetMorale.Value = math.min(100, targetMorale.Value + data.Delta);
							m_MoraleGroup.MoraleData[j] = targetMorale;

							// The roll is 0–90, so a target with morale 30 fails about two times
							// in three, and morale 90 or more never fails.
							var test = UnityEngine.Random.Range(0f, 90f);
							if ((condition & MoraleEventData.CONDITION.TRIGGER_TEST) != 0 && test > targetMorale.Value)
							{
								// An already terrified target only gets its 15-second timer reset.
								// Events carrying INCITE_PANIC never add new terror, so the panic
								// they spread can refresh terror but cannot start another chain.
								if (EntityManager.HasComponent<TerrifiedData>(m_MoraleGroup.Entities[j]))
								{
									PostUpdateCommands.SetComponent(m_MoraleGroup.Entities[j], new TerrifiedData { Duration = 15});
								}
								else if ((condition & MoraleEventData.CONDITION.INCITE_PANIC) == 0)
								{
									PostUpdateCommands.AddComponent(m_MoraleGroup.Entities[j], new TerrifiedData { Duration = 15});

									// AddComponent without an entity applies to the entity just
									// created in the buffer; the new event is handled on a later
									// update.
									PostUpdateCommands.CreateEntity();
									PostUpdateCommands.AddComponent(new MoraleEventData()
									{
										Condition = MoraleEventData.CONDITION.SHARE_TEAM | MoraleEventData.CONDITION.TRIGGER_TEST | MoraleEventData.CONDITION.INCITE_PANIC,
										Delta = -1,
										Owner = m_MoraleGroup.Entities[j],
										Position = m_MoraleGroup.PositionData[j].Value.xy,
										Range = 10,
										Team = m_MoraleGroup.TeamData[j].Value
									});
								}
							}
						}
					}
				}

				if ((condition & MoraleEventData.CONDITION.AFFECT_SELF) != 0)
				{
					// Requires Owner to have MoraleData. Delta is doubled for SHARE_TEAM-only
					// events, so e.g. Delta -5 lowers the owner by 10; this self test rolls 0–100
					// rather than 0–90.
					var value = math.min(100f, m_EventGroup.Data[i].Delta * (shareTeam ? 2f : 1) + EntityManager.GetComponentData<MoraleData>(m_EventGroup.Data[i].Owner).Value);
					PostUpdateCommands.SetComponent(m_EventGroup.Data[i].Owner, new MoraleData { Value = value});
					if ((condition & MoraleEventData.CONDITION.TRIGGER_TEST) != 0 && UnityEngine.Random.Range(0f, 100f) > value)
					{
						if (EntityManager.HasComponent<TerrifiedData>(m_EventGroup.Data[i].Owner))
						{
							PostUpdateCommands.SetComponent(m_EventGroup.Data[i].Owner, new TerrifiedData { Duration = 15 });
						}
						else
						{
							PostUpdateCommands.AddComponent(m_EventGroup.Data[i].Owner, new TerrifiedData { Duration = 15 });
						}
					}
				}

				// Destroying each event after one pass makes its effects apply once.
				PostUpdateCommands.DestroyEntity(m_EventGroup.Entities[i]);
			}
		}

		struct TerrifiedGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			[ReadOnly] public ComponentDataArray<TerrifiedData> filter1;
			/// <summary>
			/// Excluding ObjectiveData drops an entity from the group once it has an objective.
			/// </summary>
			[ReadOnly] public SubtractiveComponent<ObjectiveData> filter2;
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter3;
		}

		struct AlarmGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<AlarmBellData> filter1;
			[ReadOnly] public ComponentDataArray<LocationData> LocationData;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
		}

		struct MoraleGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			public ComponentDataArray<MoraleData> MoraleData;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			[ReadOnly] public ComponentDataArray<SimpleLineOfSightData> SightData;
			[ReadOnly] public SharedComponentDataArray<TeamData> TeamData;
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter1;
		}

		struct EventGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<MoraleEventData> Data;
		}

		struct ObjectiveGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<ObjectiveData> ObjectiveData;
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter1;
		}

		[Inject] private AlarmGroup m_AlarmGroup;
		[Inject] private TerrifiedGroup m_TerrifiedGroup;
		[Inject] private ObjectiveGroup m_ObjectiveGroup;
		[Inject] private EventGroup m_EventGroup;
		[Inject] private MoraleGroup m_MoraleGroup;
	}
}

/*
 * Opens or shuts doors by how many living guards stand near them, and records for each guard the
 * nearest interactable in range, with the work split over four update slots; every player's
 * nearest interactable is refreshed on every update. A FrameCounter with throttle 4 picks the
 * slot, so a given door or guard is visited once every four updates. Within one injected group the
 * arrays share indices, so index i in PositionData and EnemyData describe the same entity.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;

namespace ElroMex
{
	[UpdateAfter(typeof(FixedUpdate))]
	public class InteractableSystem : ComponentSystem
	{
		private FrameCounter m_Counter;

		protected override void OnCreateManager(int capacity)
		{
			base.OnCreateManager(capacity);
			m_Counter = new FrameCounter(4);
		}

		protected override void OnUpdate()
		{
			var throttle = m_Counter.Throttle;
			// Read only once per update because the getter advances the counter; e.g. a count of 6
			// gives slot 2, so doors and guards at indices 2, 6, 10 run this time.
			var incremental = m_Counter.ThrottledIncrementalCount;
			
			for (int doorIndex = 0; doorIndex < m_DoorGroup.Length; doorIndex++)
			{
				if (doorIndex % throttle != incremental)
					continue;
				
				// inOpenRange counts guards within 2 units, inShutRange within 2.5, and detected within 5. The
				// guard loop stops early as soon as one guard is within 2.
				var inOpenRange = 0;
				var inShutRange = 0;
				var left = 0;
				var right = 0;
				// detected can never be below inShutRange, so detected <= inShutRange below means
				// every detected guard is within 2.5; e.g. guards at 2.3 and 4 units, both counted
				// right, still shut the door through the second test because left is 0.
				var detected = 0;
				// Stopping early leaves the other counts partial, which is harmless because any
				// guard in open range makes the door Open below regardless of them.
				for (int aiIndex = 0; aiIndex < m_AIGroup.Length && inOpenRange == 0; aiIndex++)
				{
					var doorPos = m_DoorGroup.PositionData[doorIndex].Value.xy;
					var aiPos = m_AIGroup.PositionData[aiIndex].Value.xy;
					var enemy = m_AIGroup.EnemyData[aiIndex];

					var dist = math.distance(doorPos, aiPos);
					// Knocked-down guards neither open nor shut doors.
					if (dist <= 5f && !enemy.KnockedDown)
					{
						detected++;
						if (dist <= 2.5f)
						{
							inShutRange++;
							if (dist <= 2)
								inOpenRange++;
						}
						
						// right counts a guard that is unflipped and at or right of the door, or
						// flipped and at or left of it; every other detected guard counts as left.
						if ((!enemy.FlipX && aiPos.x >= doorPos.x) || (enemy.FlipX && aiPos.x <= doorPos.x))
							right++;
						else
							left++;
					}
				}

				// inOpenRange - open
				if (inOpenRange > 0)
					m_DoorGroup.DoorData[doorIndex].Open(false);
				else if ((detected <= inShutRange || (left == 0 && right > 0)) && inShutRange > 0) // detected - shut
					m_DoorGroup.DoorData[doorIndex].Shut(false);
			}
			
			// 1. iterate through AI and find the closest interactable. Store entity data for that interactable
			for (int aiIndex = 0; aiIndex < m_AIGroup.Length; aiIndex++)
			{
				// Throttled like the doors, so a guard's CurrentInteractable can be up to three
				// updates old.
				if (aiIndex % throttle != incremental)
					continue;
				
				var minDistance = float.MaxValue;
				// Cleared first so that a guard with nothing in range ends with null rather than
				// an earlier pick.
				m_AIGroup.EnemyData[aiIndex].CurrentInteractable = null;

				for (int gateIndex = 0; gateIndex < m_InteractableGroup.Length; gateIndex++)
				{
					var aiPos = m_AIGroup.PositionData[aiIndex].Value.xy;
					var gatePos = m_InteractableGroup.PositionData[gateIndex].Value.xy;

					var dist = math.distance(aiPos, gatePos);
					// Each interactable has its own Range; the strict < keeps the first of equally
					// near candidates.
					if (dist <= m_InteractableGroup.InteractableData[gateIndex].Range && dist < minDistance)
					{
						minDistance = dist;
						m_AIGroup.EnemyData[aiIndex].CurrentInteractable = EntityManager.GetComponentObject<Transform>(m_InteractableGroup.Entities[gateIndex])?.GetComponent<IInteractable>();
					}
				}
			}
			
			// 2. for every player, find the closest interactable. Store entity data for that interactable
			for (int playerIndex = 0; playerIndex < m_PlayerGroup.Length; playerIndex++)
			{
				// Players are not throttled, so their pick is fresh on every update.
				var minDistance = float.MaxValue;
				m_PlayerGroup.PlayerData[playerIndex].CurrentInteractable = null;
				
				for (int interactableIndex = 0; interactableIndex < m_InteractableGroup.Length; interactableIndex++)
				{
					var playerPos = m_PlayerGroup.PositionData[playerIndex].Value.xy;
					var interactablePos = m_InteractableGroup.PositionData[interactableIndex].Value.xy;

					var dist = math.distance(playerPos, interactablePos);
					if (dist <= m_InteractableGroup.InteractableData[interactableIndex].Range && dist < minDistance)
					{
						minDistance = dist;
						m_PlayerGroup.PlayerData[playerIndex].CurrentInteractable = EntityManager.GetComponentObject<Transform>(m_InteractableGroup.Entities[interactableIndex])?.GetComponent<IInteractable>();
					}
				}
			}
		}

		struct PlayerGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentArray<PlayerController> PlayerData;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
		}
		
		struct AIGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentArray<Enemy> EnemyData;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			/// <summary>
			/// Excludes entities carrying DeceasedData, so dead guards never move doors or pick
			/// interactables.
			/// </summary>
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter1;
		}
		
		struct DoorGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			public ComponentArray<Door> DoorData;
		}

		struct InteractableGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			[ReadOnly] public ComponentDataArray<InteractableData> InteractableData;
		}
		
		[Inject] private DoorGroup m_DoorGroup;
		[Inject] private AIGroup m_AIGroup;
		[Inject] private InteractableGroup m_InteractableGroup;
		[Inject] private PlayerGroup m_PlayerGroup;
	}
}

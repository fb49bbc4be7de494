/*
 * Applies each living aura's morale change to living same-team entities within its range,
 * spreading the auras over 60 updates so that each fires once per cycle. Changes from several
 * auras add up, and each result is clamped to 0–100.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine.Experimental.PlayerLoop;

namespace ElroMex
{
	[UpdateAfter(typeof(FixedUpdate))]
	public class MoraleAuraSystem : ComponentSystem
	{
		private int m_FrameCount;

		protected override void OnUpdate()
		{
			// Cycles 1..59 then 0; an aura whose entity Index is 125 has 125 % 60 = 5 and runs
			// when the counter reads 5.
			m_FrameCount = (++m_FrameCount) % 60;

			for (int i = 0; i < m_AuraGroup.Length; i++)
			{
				if (m_AuraGroup.Entities[i].Index % 60 != m_FrameCount)
					continue;

				for (int j = 0; j < m_MoraleGroup.Length; j++)
				{
					var aura = m_AuraGroup.AuraData[i];
					// Distance uses the full 3D Position, not just xy.
					var distance = math.distance(m_AuraGroup.PositionData[i].Value, m_MoraleGroup.PositionData[j].Value);
					if (aura.Team != m_MoraleGroup.TeamData[j].Value || distance > aura.Range)
						continue;

					// Written straight into the array, so a later aura in the same update sees the
					// new value.
					m_MoraleGroup.MoraleData[j] = new MoraleData {Value = math.clamp(m_MoraleGroup.MoraleData[j].Value + aura.Delta, 0, 100)};
				}
			}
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
		
		struct AuraGroup
		{
			public readonly int Length;
			[ReadOnly] public EntityArray Entities;
			public ComponentDataArray<MoraleAura> AuraData;
			[ReadOnly] public ComponentDataArray<Position> PositionData;
			[ReadOnly] public SubtractiveComponent<DeceasedData> filter1;
		}

		[Inject] private AuraGroup m_AuraGroup;
		[Inject] MoraleGroup m_MoraleGroup;
	}
}

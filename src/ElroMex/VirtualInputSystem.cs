/*
 * Turns the JoystickData and InputData written by the AI systems into calls on each Enemy, after
 * holding thinking enemies still. The thinking pass runs first, so its zeroed joystick is what the
 * second pass reads in the same frame. The second pass hands input flags on as one-shot events and
 * then clears them.
 */
using Unity.Collections;
using Unity.Entities;
using UnityEngine;
using Unity.Mathematics;

namespace ElroMex
{
    [UpdateBefore(typeof(PatrolSystem))]
    class VirtualInputSystem : ComponentSystem
    {
        struct Group
        {
            public readonly int Length;
            [ReadOnly] public ComponentDataArray<JoystickData> JoystickData;
            public ComponentDataArray<InputData> InputData;
            public ComponentArray<Enemy> EnemyData;
        }

        struct ThinkingGroup
        {
            public readonly int Length;
            [ReadOnly] public EntityArray Entities;
            public ComponentDataArray<ThinkingData> ThinkingData;
            public ComponentDataArray<JoystickData> JoystickData;
        }

        [Inject] Group m_Group;
        [Inject] ThinkingGroup m_ThinkingGroup;

        protected override void OnUpdate()
        {
            float elapsedTime = Time.deltaTime;
            // makes the Enemies think before they act again
            for (int i = 0; i < m_ThinkingGroup.Length; ++i)
            {
                // Example: Duration 0.05 with a delta of 0.016 leaves 0.034, then 0.018, then
                // 0.002. The next frame removes the component, and on that frame the joystick is
                // not zeroed.
                if (m_ThinkingGroup.ThinkingData[i].Duration > elapsedTime)
                {
                    m_ThinkingGroup.ThinkingData[i] = new ThinkingData {
                        Duration = m_ThinkingGroup.ThinkingData[i].Duration - elapsedTime
                    };
                    m_ThinkingGroup.JoystickData[i] = new JoystickData { Value = new float2(0f) };
                }
                else
                    PostUpdateCommands.RemoveComponent<ThinkingData>(m_ThinkingGroup.Entities[i]);
            }


            // Handles Movement/Input for Enemy
            for (int i = 0; i < m_Group.Length; ++i)
            {
                Enemy enemy = m_Group.EnemyData[i];
                InputData inputData = m_Group.InputData[i];

                // Holds the previous frame's flags, compared below so the listener fires only on a
                // change.
                INPUTFLAG oldGlobalFlags = enemy.InputState;

                float2 movementDir = m_Group.JoystickData[i].Value;
                enemy.JoystickInput = movementDir;

                enemy.UpdateDirection();

                enemy.InputState = inputData.Value;
                // Flags are cleared on every frame that has any set. Example: the same flag sent
                // in two consecutive frames calls InputListener only the first time, because
                // InputState still holds it.
                if (inputData.Value != (INPUTFLAG)0)
                {
                    if (inputData.Value != oldGlobalFlags)
                        enemy.InputListener(inputData.Value);

                    inputData.Value = (INPUTFLAG) 0;
                    m_Group.InputData[i] = inputData;
                }
            }
        }
    }
}

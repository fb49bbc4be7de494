using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using Unity.Rendering;

namespace ElroMex
{
    [System.Serializable]
    public struct AttackData : IComponentData
    {
        public INPUTFLAG input;//type of button
        public float minDistance;//min distance of enemy for move to come out
        public float maxDistance;//max distance of enemy for move to come out
        public float minCooldown;//min amount of seconds before move can cooldown
        public float maxCooldown;//how long before the move's requirement is taken off. if the player doesn't do it within this time, it counts as failing.
        
        /// <summary>
        /// By default the move comes out at distance 0 to 1, and its cooldown runs between 0.5 and
        /// 5 seconds.
        /// </summary>
        public AttackData(INPUTFLAG button, float MinDistance = 0.0f, float MaxDistance = 1.0f, float MinCooldown = 0.5f, float MaxCooldown = 5.0f)
        {
            input = button;
            this.minDistance = MinDistance;
            this.maxDistance = MaxDistance;
            this.minCooldown = MinCooldown;
            this.maxCooldown = MaxCooldown;
        }
    }
    public struct CooldownData : IComponentData
    {
        public float cooldownDuration; // The time for the cooldown
        public float timeElapsed; // Keeps track of the elapsed time    

        public CooldownData(float Duration)
        {
            // A new cooldown always starts with no time elapsed.
            timeElapsed = 0.0f;
            cooldownDuration = Duration;
        }
    }
    [System.Serializable]
    public struct MovelistData : ISharedComponentData
    {
        /// <summary>
        /// This is null when the struct comes from its default constructor rather than this one.
        /// </summary>
        public AttackData[] Values;

        public MovelistData(AttackData[] Movelist)
        {
            this.Values = Movelist;
        }
    }
}

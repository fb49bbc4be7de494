/*
 * Checks the hitbox pair table and the once-per-target rule that melee hits depend on.
 */
using ElroMex;
using UnityEngine;
using Xunit;
using static ElroMex.HitboxCollisionMatrix;
using Type = ElroMex.HitboxManager.HitboxType;

namespace Tests
{
    /// <summary>The hitbox rules melee combat rests on.</summary>
    public class HitboxTests
    {
        /// <summary>
        /// TestPair gives RECV when the first box is hit by the second, SEND when it deals the hit,
        /// and NONE otherwise; two HURT boxes do not interact, nor do TRIGGER and GUARD.
        /// </summary>
        [Fact]
        public void BodyAndGuardBoxesReceiveFromAttackBoxesOnly()
        {
            Assert.Equal(EVENT.RECV, TestPair(Type.TRIGGER, Type.HURT));
            Assert.Equal(EVENT.RECV, TestPair(Type.GUARD, Type.DANGER));
            Assert.Equal(EVENT.RECV, TestPair(Type.TRIGGER, Type.FORWARD_ONLY));
            Assert.Equal(EVENT.SEND, TestPair(Type.HURT, Type.GUARD));
            Assert.Equal(EVENT.NONE, TestPair(Type.HURT, Type.HURT));
            Assert.Equal(EVENT.NONE, TestPair(Type.TRIGGER, Type.GUARD));
        }

        [Fact]
        public void AnAttackHitsEachTargetOnce()
        {
            // ReportHit is true only the first time a pair of arguments is reported. A repeated
            // (1, 7) is refused, while (1, 8) and (2, 7) count as new pairs.
            EngineLoop.Reset();
            HitboxManager manager = new GameObject("Fighter", typeof(HitboxManager)).GetComponent<HitboxManager>();
            Assert.True(manager.ReportHit(1, 7));
            Assert.False(manager.ReportHit(1, 7));
            Assert.True(manager.ReportHit(1, 8));
            Assert.True(manager.ReportHit(2, 7));
        }
    }
}

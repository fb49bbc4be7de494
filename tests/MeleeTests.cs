/*
 * Drives melee combat through the real input path. Each test loads flat ground with the player at
 * the origin and a guard whose patrol is off, presses the attack button, steps frames, and
 * compares the guard's health before and after. Fight must run first because it fills the two
 * shared character fields that every assertion reads.
 */
using ElroMex;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Melee hits, from the attack animation through the hitboxes to the health of the one struck.</summary>
    public class MeleeTests
    {
        /// <summary>
        /// Filled by Fight inside the load callback and null until then.
        /// </summary>
        Character m_Player, m_Guard;

        void Fight(float guardX)
        {
            TestHost.Load(() =>
            {
                GameLevel.Solid("Ground", new Vector2(0, -1), new Vector2(40, 2), ProjectSettings.Default);
                m_Player = Prefabs.Player(new Vector3(0, 0)).GetComponentInChildren<Character>();
                m_Guard = Prefabs.FootmanAt("Guard", new Vector3(guardX, 0), 0.1f, 1, false).GetComponentInChildren<Character>();
                // With patrol off the guard stays at the given x, so the swing's reach alone
                // decides a hit.
                m_Guard.GetComponent<PatrolComponent>().enabled = false;
            });
            TestHost.Frames(30);
        }

        [Fact]
        public void AnAttackAnimationLandsOneHitOnTheCharacterInReach()
        {
            // At 1.2 units the guard stands in front of the player, within one swing's reach.
            Fight(1.2f);
            float health = m_Guard.Health;
            TestHost.Press("X_1");
            TestHost.Frames(40);
            Assert.True(m_Guard.Health < health);
            Assert.Equal(m_Player.MaxHealth, m_Player.Health);
        }

        [Fact]
        public void EachSwingHitsOnceThoughItsBoxStaysOnTheTarget()
        {
            Fight(1.2f);
            float health = m_Guard.Health;
            TestHost.Press("X_1");
            // Holds the starting health until the first frame the guard's health drops, then keeps
            // that value for the rest of the loop.
            float afterFirstHit = health;
            for (int i = 0; i < 40; i++)
            {
                TestHost.Frames(1);
                if (afterFirstHit == health) afterFirstHit = m_Guard.Health;
            }
            Assert.True(afterFirstHit < health);
            // Health must not move again after the first drop, though the box stays over the guard
            // for the rest of the 40 frames.
            Assert.Equal(afterFirstHit, m_Guard.Health);

            TestHost.Press("X_1");
            TestHost.Frames(40);
            Assert.True(m_Guard.Health < afterFirstHit);
        }

        [Fact]
        public void AThreeSwingComboLandsThreeHits()
        {
            Fight(1.2f);
            float health = m_Guard.Health;
            int hits = 0;
            for (int i = 0; i < 100; i++)
            {
                // The button is down for frames 0–2, 18–20 and 36–38 (i % 18 < 3 while i < 54),
                // three short presses 18 frames apart, and up afterwards.
                Input.SetButton("X_1", i < 54 && i % 18 < 3);
                TestHost.Frames(1);
                // Counts frames in which health fell, so a swing that hit twice would count two.
                if (m_Guard.Health < health) hits++;
                health = m_Guard.Health;
            }
            Assert.Equal(3, hits);
        }
    

        [Fact]
        public void AMovementOnlyBoxHitsOnlyATargetInMotion()
        {
            Fight(1.2f);
            // Rewrites every HURT box in the player's m_Frames to MOVEMENT_ONLY, so the same
            // attack animation now carries only movement-only boxes.
            foreach (object box in (System.Array)Designer.Get(m_Player.GetComponent<HitboxManager>(), "m_Frames"))
                if ((HitboxManager.HitboxType)Designer.Get(box, "type") == HitboxManager.HitboxType.HURT)
                    Designer.Set(box, "type", HitboxManager.HitboxType.MOVEMENT_ONLY);
            float health = m_Guard.Health;
            TestHost.Press("X_1");
            TestHost.Frames(40);
            Assert.Equal(health, m_Guard.Health);

            Rigidbody2D body = m_Guard.GetComponentInParent<Rigidbody2D>();
            // Down for the first frame only, because the loop releases it after one step.
            Input.SetButton("X_1", true);
            for (int i = 0; i < 40; i++)
            {
                // Set on every frame, so the guard keeps moving toward the player while the boxes
                // are out.
                body.velocity = new Vector2(-0.5f, 0);
                TestHost.Frames(1);
                Input.SetButton("X_1", false);
            }
            Assert.True(m_Guard.Health < health);
        }
    }
}

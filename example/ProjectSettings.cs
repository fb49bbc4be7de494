// The project settings the game's code relies on: layer names and numbers, the physics layer
// collision matrix, and the prefabs of the Resources folder.
using UnityEngine;

namespace Example
{
    public static class ProjectSettings
    {
        public const int Default = 0, Monster = 8, Hunter = 9, Foreground = 10, ProjectileHunter = 11, Neutral = 12,
            ProjectileMonster = 13, Ladder = 14, PassableTerrain = 15, PassableForeground = 16, PassableCharacter = 17, NoCollide = 18;

        /// <summary>What characters stand on (Character.m_GroundLayer).</summary>
        public static readonly int GroundMask = 1 << Default | 1 << Foreground | 1 << PassableTerrain | 1 << PassableForeground;

        public static void Apply()
        {
            string[] layers = LayerMask.LayerNames;
            layers[0] = "Default";
            layers[8] = "Monster";
            layers[9] = "Hunter";
            layers[10] = "Foreground";
            layers[12] = "Neutral";
            layers[14] = "Ladder";
            layers[15] = "Passable_Terrain";
            layers[16] = "Passable_Foreground";
            layers[17] = "Passable_Character";
            layers[18] = "NoCollide";
            layers[19] = "Guard";

            // Layer collision matrix: NoCollide meets nothing; teammates' bodies and hitboxes pass through
            // each other; a character dropping through (17) or climbing (14) passes the passable platforms;
            // spent projectiles (13) only settle on the ground.
            for (int i = 0; i < 32; i++) Physics2D.IgnoreLayerCollision(NoCollide, i);
            foreach (int team in new[] { Monster, Hunter, Neutral }) Physics2D.IgnoreLayerCollision(team, team);
            foreach (int mover in new[] { PassableCharacter, Ladder })
            {
                Physics2D.IgnoreLayerCollision(mover, PassableTerrain);
                Physics2D.IgnoreLayerCollision(mover, PassableForeground);
            }
            foreach (int other in new[] { Monster, Hunter, Neutral, ProjectileHunter, ProjectileMonster, Ladder, PassableCharacter })
                Physics2D.IgnoreLayerCollision(ProjectileMonster, other);

            Prefabs.Register();
        }
    }
}

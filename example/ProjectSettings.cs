// The project settings the game's code relies on: layer names and numbers.
using UnityEngine;

namespace Example
{
    public static class ProjectSettings
    {
        public static void Apply()
        {
            string[] layers = LayerMask.LayerNames;
            layers[0] = "Default";
            layers[5] = "UI";
            layers[8] = "Monster";
            layers[9] = "Hunter";
            layers[10] = "Foreground";
            layers[11] = "Projectile_Hunter";
            layers[12] = "Neutral";
            layers[13] = "Projectile_Monster";
            layers[14] = "Ladder";
            layers[15] = "Passable_Terrain";
            layers[16] = "Passable_Foreground";
            layers[17] = "Passable_Character";
            layers[18] = "NoCollide";
            layers[19] = "Guard";
        }
    }
}

// Scene 1: the game level, laid out as a designer would (camera rig, navigation, ground, player,
// enemies, door, pickup, ladder, alarm bell, wave and spawn managers).
using UnityEngine;
using static Example.Designer;

namespace Example
{
    public static class GameLevel
    {
        public static void Build()
        {
            GameObject cam = Object("Main Camera", null, typeof(Camera));
            cam.tag = "MainCamera";
        }
    }
}

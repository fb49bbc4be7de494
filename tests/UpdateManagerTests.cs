/*
 * Checks UpdateManager's item registry and frame counters with a test item that logs every
 * callback it receives, and checks that BinaryStructConverter round-trips a struct holding a
 * string.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>An item that registers itself from OnEnable, as the game's items do.</summary>
    public class CountingItem : MonoBehaviour, UpdaterInterface
    {
        /// <summary>
        /// These flags are read through the m_Use properties; set them before the item registers.
        /// </summary>
        public bool useUpdate, useFixed, useLate;
        public List<string> calls = new List<string>();

        public bool m_UseUpdate { get { return useUpdate; } }
        public bool m_UseFixedUpdate { get { return useFixed; } }
        public bool m_UseLateUpdate { get { return useLate; } }

        void OnEnable() { UpdateManager.AddItem(this); }
        void OnDisable() { UpdateManager.RemoveItem(this); }

        public void UpdateMe() { calls.Add("update"); }
        public void FixedUpdateMe() { calls.Add("fixed"); }
        public void LateUpdateMe() { calls.Add("late"); }
    }

    public class UpdateManagerTests
    {
        [Fact]
        public void ItemsAreCalledPerTheirFlagsUntilRemovedAndCountersAdvanceOncePerFrame()
        {
            EngineLoop.Reset();
            CountingItem updateOnly = new GameObject("a", typeof(CountingItem)).GetComponent<CountingItem>();
            updateOnly.useUpdate = true;
            // OnEnable already ran when the GameObject was created, before useUpdate was set;
            // toggling enabled removes the item and adds it again with the flag on.
            updateOnly.enabled = false;
            updateOnly.enabled = true;
            GameObject lateGo = new GameObject("b");
            // The second object stays inactive until both flags are set, so its only registration
            // carries them.
            lateGo.SetActive(false);
            CountingItem fixedAndLate = lateGo.AddComponent<CountingItem>();
            fixedAndLate.useFixed = true;
            fixedAndLate.useLate = true;
            lateGo.SetActive(true);

            int frames = UpdateManager.FrameCount, fixedFrames = UpdateManager.FixedFrameCount, lateFrames = UpdateManager.LateFrameCount;
            EngineLoop.RunFrame();
            EngineLoop.RunFrame();

            Assert.Equal(new[] { "update", "update" }, updateOnly.calls);
            // Within each frame the fixed call comes before the late one, and each counter
            // advances once per frame.
            Assert.Equal(new[] { "fixed", "late", "fixed", "late" }, fixedAndLate.calls);
            Assert.Equal(frames + 2, UpdateManager.FrameCount);
            Assert.Equal(fixedFrames + 2, UpdateManager.FixedFrameCount);
            Assert.Equal(lateFrames + 2, UpdateManager.LateFrameCount);

            // Deactivating runs OnDisable, so after one more frame the fixed-and-late item stays
            // at 4 calls while the update-only item reaches 3.
            lateGo.SetActive(false);
            EngineLoop.RunFrame();
            Assert.Equal(4, fixedAndLate.calls.Count);
            Assert.Equal(3, updateOnly.calls.Count);
        }

        struct Named { public string Name; public int Id; }

        [Fact]
        public void AStructWithAStringGoesToBytesAndBack()
        {
            // The names run from "Guard 0" to "Guard 19" and change length, so the string must
            // survive at more than one size.
            for (int i = 0; i < 20; i++)
            {
                byte[] bytes = ElroMex.BinaryStructConverter.ToByteArray(new Named { Name = "Guard " + i, Id = i });
                Named back = ElroMex.BinaryStructConverter.FromByteArray<Named>(bytes);
                Assert.Equal("Guard " + i, back.Name);
                Assert.Equal(i, back.Id);
            }
        }
    }
}

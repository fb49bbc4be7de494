/*
 * Fans Unity's Update, FixedUpdate and LateUpdate out to registered UpdaterInterface items through
 * one static instance. Registration reads each item's three flags once and adds it to the matching
 * lists without duplicates. Each loop advances a FrameCounter after its pass, and the static count
 * properties expose those counters.
 */
using ElroMex;
using System.Collections.Generic;
using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    private static UpdateManager instance;

    /// <summary>
    /// These properties read through the static instance, so they need an UpdateManager to exist
    /// first.
    /// </summary>
    public static int FixedFrameCount
    {
        get
        {
            return instance.m_FixedCounter.Count;
        }
    }

    public static int FrameCount
    {
        get
        {
            return instance.m_Counter.Count;
        }
    }

    public static int LateFrameCount
    {
        get
        {
            return instance.m_LateCounter.Count;
        }
    }

    void Awake()
    {
        instance = this;

        // Pre-sizing the lists avoids reallocations until an update stage holds more than 1000
        // items.
        regularList.Capacity = 1000;
        fixedList.Capacity = 1000;
        lateList.Capacity = 1000;
    }

    /// <summary>
    /// Creating the GameObject with the component runs Awake at once, which sets instance before
    /// the next line uses it.
    /// </summary>
    public static void AddItem(UpdaterInterface behaviour)
    {
        if (instance == null)
            new GameObject("Update Manager", typeof(UpdateManager));

        instance.AddItemToList(behaviour);
    }

    public static void RemoveItem(UpdaterInterface behaviour)
    {
        if (instance != null)
            instance.RemoveItemFromList(behaviour);
    }

    /// <summary>
    /// Flags are read only here, so changing an item's flags later has no effect until it is
    /// removed and added again.
    /// </summary>
    private void AddItemToList(UpdaterInterface behaviour)
    {
        if (behaviour.m_UseUpdate)
            if (!regularList.Contains(behaviour))
                regularList.Add(behaviour);

        if (behaviour.m_UseFixedUpdate)
            if (!fixedList.Contains(behaviour))
                fixedList.Add(behaviour);

        if (behaviour.m_UseLateUpdate)
            if (!lateList.Contains(behaviour))
                lateList.Add(behaviour);
    }

    /// <summary>
    /// List.Remove does nothing when the item is absent, so removal is harmless for lists the item
    /// never joined.
    /// </summary>
    private void RemoveItemFromList(UpdaterInterface behaviour)
    {
        regularList.Remove(behaviour);
        fixedList.Remove(behaviour);
        lateList.Remove(behaviour);
    }

    void Update()
    {
        // Example: in [A,B,C], B removes itself at i=1, giving [A,C]. Since slot 1 now holds C, i
        // drops to 0 and the loop's increment visits C next. Items added during the pass are
        // reached the same frame because Count is re-read on each step.
        for (int i = 0; i < regularList.Count; i++)
        {
            UpdaterInterface item = regularList[i];
            item.UpdateMe();
            // An item that removed itself or an earlier one shifted the rest down by one.
            if (i < regularList.Count && regularList[i] != item) i--;
        }

        m_Counter.Increment();
    }

    void FixedUpdate()
    {
        for (int i = 0; i < fixedList.Count; i++)
        {
            UpdaterInterface item = fixedList[i];
            item.FixedUpdateMe();
            // An item that removed itself or an earlier one shifted the rest down by one.
            if (i < fixedList.Count && fixedList[i] != item) i--;
        }

        m_FixedCounter.Increment();
    }

    void LateUpdate()
    {
        for (int i = 0; i < lateList.Count; i++)
        {
            UpdaterInterface item = lateList[i];
            item.LateUpdateMe();
            // An item that removed itself or an earlier one shifted the rest down by one.
            if (i < lateList.Count && lateList[i] != item) i--;
        }

        m_LateCounter.Increment();
    }

    private List<UpdaterInterface> regularList = new List<UpdaterInterface>();
    private List<UpdaterInterface> fixedList = new List<UpdaterInterface>();
    private List<UpdaterInterface> lateList = new List<UpdaterInterface>();

    /// <summary>
    /// Each counter is incremented once at the end of its matching loop.
    /// </summary>
    private FrameCounter m_FixedCounter = new FrameCounter(60);
    private FrameCounter m_Counter = new FrameCounter(60);

    private FrameCounter m_LateCounter = new FrameCounter(60);
}

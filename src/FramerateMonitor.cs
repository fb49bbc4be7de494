/*
 * Calls Trigger once the frame rate has stayed below MinimumFramerate for longer than
 * MaximumDurationInSeconds, then starts counting again from zero.
 */
using UnityEngine;

public class FramerateMonitor : UserReportingMonitor
{
    private float duration;
    public float MaximumDurationInSeconds;
    public float MinimumFramerate;

    public FramerateMonitor()
    {
        MaximumDurationInSeconds = 10;
        MinimumFramerate = 15;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        float framerate = 1 / deltaTime;

        if (framerate < MinimumFramerate)
        {
            duration += deltaTime;
        }
        else
        {
            // Any single frame at or above the minimum wipes the count, so the slow stretch must
            // be unbroken; at 10 fps it takes about 100 frames.
            duration = 0;
        }

        if (duration > MaximumDurationInSeconds)
        {
            duration = 0;
            Trigger();
        }
    }
}

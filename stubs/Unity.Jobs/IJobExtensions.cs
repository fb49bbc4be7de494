// Stands in for Unity.Jobs.IJobExtensions.
using System;
using System.Reflection;
using Unity.Collections;

namespace Unity.Jobs
{
    /// <summary>
    /// Schedule runs the job at once on the calling thread, then disposes its
    /// [DeallocateOnJobCompletion] fields, and returns a completed handle.
    /// </summary>
    public static class IJobExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, JobHandle dependsOn = default) where T : struct, IJob
        {
            dependsOn.Complete();
            jobData.Execute();
            DeallocateOnCompletion(jobData);
            return default;
        }

        /// <summary>Disposes every IDisposable field of job marked [DeallocateOnJobCompletion].</summary>
        internal static void DeallocateOnCompletion(object job)
        {
            foreach (FieldInfo f in job.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.IsDefined(typeof(DeallocateOnJobCompletionAttribute), false) && f.GetValue(job) is IDisposable d)
                    d.Dispose();
        }
    }
}

// Stands in for Unity.Jobs.JobHandle.
namespace Unity.Jobs
{
    /// <summary>Jobs run to completion when scheduled, so every handle is already complete.</summary>
    public struct JobHandle
    {
        public void Complete() { }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) => default;
    }
}

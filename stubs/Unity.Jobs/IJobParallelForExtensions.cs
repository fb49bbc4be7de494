// Stands in for Unity.Jobs.IJobParallelForExtensions.
namespace Unity.Jobs
{
    /// <summary>
    /// Schedule runs Execute for indices 0..arrayLength-1 in order on the calling thread, then disposes
    /// the job's [DeallocateOnJobCompletion] fields; the batch count is ignored.
    /// </summary>
    public static class IJobParallelForExtensions
    {
        public static JobHandle Schedule<T>(this T jobData, int arrayLength, int innerloopBatchCount, JobHandle dependsOn = default)
            where T : struct, IJobParallelFor
        {
            dependsOn.Complete();
            for (int i = 0; i < arrayLength; i++)
                jobData.Execute(i);
            IJobExtensions.DeallocateOnCompletion(jobData);
            return default;
        }
    }
}

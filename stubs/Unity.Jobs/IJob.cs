// Stands in for Unity.Jobs.IJob.
namespace Unity.Jobs
{
    /// <summary>A job run once by IJobExtensions.Schedule.</summary>
    public interface IJob
    {
        void Execute();
    }
}

// Stands in for Unity.Jobs.IJobParallelFor.
namespace Unity.Jobs
{
    /// <summary>A job run once per index by IJobParallelForExtensions.Schedule.</summary>
    public interface IJobParallelFor
    {
        void Execute(int index);
    }
}

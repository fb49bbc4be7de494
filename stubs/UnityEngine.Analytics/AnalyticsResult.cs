// Stand-in for UnityEngine.Analytics.AnalyticsResult (engine service): the outcome of an analytics call; always Ok here.
namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok = 0 }
}

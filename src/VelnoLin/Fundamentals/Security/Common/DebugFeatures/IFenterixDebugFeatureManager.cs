namespace VelnoLin.Fundamentals.Security.Common.DebugFeatures
{
    /// <summary>
    /// The process-wide manager of the debug features. The container hands it out as a
    /// singleton; no part of the program asks it anything yet.
    /// </summary>
    public interface IFenterixDebugFeatureManager
    {
    }
}

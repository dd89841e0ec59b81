namespace VelnoLin.Fundamentals.Security.Common.DebugFeatures
{
    using System;

    /// <summary>
    /// The one instance of <see cref="IFenterixDebugFeatureManager"/> in the process.
    /// </summary>
    public class FenterixDebugFeatureManager : IFenterixDebugFeatureManager
    {
        private static readonly Lazy<FenterixDebugFeatureManager> Instance = new Lazy<FenterixDebugFeatureManager>(() => new FenterixDebugFeatureManager());

        private FenterixDebugFeatureManager()
        {
        }

        public static IFenterixDebugFeatureManager GetInstance() => Instance.Value;
    }
}

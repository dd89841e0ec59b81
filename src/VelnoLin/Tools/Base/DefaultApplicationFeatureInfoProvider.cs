/*
 * Supplies the application's volume-data preference, which is always true.
 */
namespace VelnoLin.Tools.Base
{
    public class DefaultApplicationFeatureInfoProvider : IApplicationFeatureInfoProvider
    {
        #region Properties

        public bool WantsToSupportVolumeData { get { return true; } }

        #endregion
    }
}

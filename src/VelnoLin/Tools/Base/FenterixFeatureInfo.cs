/*
 * Decides whether volume data is supported by combining a fixed capability flag with an
 * application preference, and formats that answer as text. Both collaborators are kept from
 * construction and read again each time SupportsVolumeData is evaluated.
 */
using System.Globalization;

namespace VelnoLin.Tools.Base
{
    public class FenterixFeatureInfo : IFenterixFeatureInfo
    {
        private readonly FenterixCapabilityInfo _capabilities;
        private readonly IApplicationFeatureInfoProvider _featureProvider;

        #region Constructors

        public FenterixFeatureInfo(FenterixCapabilityInfo capabilities, IApplicationFeatureInfoProvider featureProvider)
        {
            _capabilities = capabilities;
            _featureProvider = featureProvider;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only when both sources say yes. Neither reference is null-checked, so a null one
        /// throws NullReferenceException here.
        /// </summary>
        public bool SupportsVolumeData { get { return _capabilities.CanSupportVolumeData && _featureProvider.WantsToSupportVolumeData; } }

        #endregion

        public override string ToString()
        {
            // InvariantCulture keeps the output fixed, for example "Supports Volume Data: True".
            return string.Format(CultureInfo.InvariantCulture, "Supports Volume Data: {0}", SupportsVolumeData);
        }
    }

    public class FenterixCapabilityInfo
    {
        #region Properties

        public bool CanSupportVolumeData { get { return true; } }

        #endregion
    }
}

using System.Configuration;
using System.Text;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Wrapper class around the PopulateMediaShareStep section of the config file
    /// </summary>
    public class PopulateMediaShareStepSection : ConfigurationSection
    {
        /// <summary>
        /// Static access to the singleton instance of the Setting reader.
        /// </summary>
        public static readonly PopulateMediaShareStepSection Settings = (PopulateMediaShareStepSection)ConfigurationManager.GetSection("PopulateMediaShareStep");

        /// <summary>
        /// Minimum required free disk space in persent.
        /// This value is used for standard MediaShare
        /// </summary>
        [ConfigurationProperty("MediaShareRequiredFreeDiskSpace", IsRequired = false)]
        public double? MediaShareRequiredFreeDiskSpace
        {
            // The cast yields null when the attribute is absent and the property has no default,
            // so callers must handle a missing threshold.
            get { return (double?)this["MediaShareRequiredFreeDiskSpace"]; }
            set { this["MediaShareRequiredFreeDiskSpace"] = value; }
        }

        /// <summary>
        /// Minimum required free disk space in persent.
        /// This value is used for secure MediaShare
        /// </summary>
        [ConfigurationProperty("SecureMediaShareRequiredFreeDiskSpace", IsRequired = false)]
        public double? SecureMediaShareRequiredFreeDiskSpace
        {
            // Same null rule as the standard share threshold; the two values are read
            // independently and neither falls back to the other.
            get { return (double?)this["SecureMediaShareRequiredFreeDiskSpace"]; }
            set { this["SecureMediaShareRequiredFreeDiskSpace"] = value; }
        }

        /// <summary>
        /// Black List of folders, separated by ';' which shouldn't be deployed to secure share.
        /// </summary>
        [ConfigurationProperty("SecureShareMoveFolderBlackList", IsRequired = false)]
        public FolderList SecureShareMoveFolderBlackList
        {
            get
            {
                // The as cast returns null instead of throwing if the stored value is not a
                // FolderList, so every list read here may be null.
                return this["SecureShareMoveFolderBlackList"] as FolderList;
            }
        }

        /// <summary>
        /// Black List of folders, separated by ';' which shouldn't be deployed to public share.
        /// </summary>
        [ConfigurationProperty("PublicShareFolderBlackList", IsRequired = false)]
        public FolderList PublicShareFolderBlackList
        {
            get
            {
                // May be null, as with the secure black list; callers must check before
                // enumerating.
                return this["PublicShareFolderBlackList"] as FolderList;
            }
        }

        /// <summary>
        /// Mandatory list of folders, which will be added to secure share.
        /// </summary>
        [ConfigurationProperty("SecureShareMandatoryFolderList", IsRequired = false)]
        public FolderList SecureShareMandatoryFolderList
        {
            get
            {
                // May be null, as with the black lists.
                return this["SecureShareMandatoryFolderList"] as FolderList;
            }
        }

        /// <summary>
        /// Mandatory list of folders, which will always be added to LegacyMediaShare.
        /// </summary>
        [ConfigurationProperty("LegacyShareMandatoryFolderList", IsRequired = false)]
        public FolderList LegacyShareMandatoryFolderList
        {
            get
            {
                // May be null; the summary says these folders are always added, but this getter
                // does not enforce that.
                return this["LegacyShareMandatoryFolderList"] as FolderList;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Null thresholds print as empty quotes and null lists as empty brackets, since string
            // concatenation turns null into an empty string.
            return new StringBuilder()
                .Append("MediaShareRequiredFreeDiskSpace '" + MediaShareRequiredFreeDiskSpace + "'.")
                .Append("SecureMediaShareRequiredFreeDiskSpace '" + SecureMediaShareRequiredFreeDiskSpace + "'.")
                .Append("SecureShareMoveFolderBlackList [" + string.Join(";", new[] { SecureShareMoveFolderBlackList?.ToString() }) + "],")
                .Append("PublicShareFolderBlackList [" + string.Join(";", new[] { PublicShareFolderBlackList?.ToString() }) + "],")
                .Append("SecureShareMandatoryFolderList [" + string.Join(";", new[] { SecureShareMandatoryFolderList?.ToString() }) + "],")
                .Append("LegacyShareMandatoryFolderList [" + string.Join(";", new[] { LegacyShareMandatoryFolderList?.ToString() }) + "],")
                .ToString();
        }
    }
}

/*
 * Describes one named export profile, with its profile type, export format, chosen media types and
 * an anonymization flag, and identifies it only by its integer Key.
 */
using System;

namespace Evvovik.Presentation.Export.Configuration
{
    public class OutputProfile
    {
        public int Key { get; set; }
        public ProfileType ProfileType { get; set; }
        public string ProfileName { get; set; }
        public Guid ExportFormatGuid { get; set; }
        public string VolumeType { get; set; }
        public string ScanType { get; set; }
        public string ReportType { get; set; }
        public string AudioType { get; set; }
        public bool Anonymize { get; set; }

        /// <summary>
        /// Two profiles are equal when their Keys match, even if their names or settings differ;
        /// null and objects of other types compare unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is OutputProfile))
            {
                return false;
            }
            var profileObj = obj as OutputProfile;
            return profileObj.Key == Key;
        }

        /// <summary>
        /// Hashes only Key so that hashing agrees with Equals, for example when profiles are used
        /// as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        /// <summary>
        /// Shows the profile name in lists and drop-downs, and yields null if no name was set.
        /// </summary>
        public override string ToString()
        {
            return ProfileName;
        }

    }
}

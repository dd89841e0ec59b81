/*
 * Reads once, per process, whether finding images open in a popup, from the
 * "DiagnosisConfiguration" section of the application config file.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary>
    /// Configuration section for presentation of image links.
    /// </summary>
    public class DiagnosisPresentationConfiguration
    {
        static readonly bool _showFindingImagePopup;

        static DiagnosisPresentationConfiguration()
        {
            // Runs on first access to the class; the value is cached and config changes are not
            // seen until restart.
            _showFindingImagePopup = (ConfigurationManager.GetSection("DiagnosisConfiguration") as NameValueCollection).GetConfigurationValue("ShowFindingImagePopup", false);
        }

        public static bool ShowFindingImagePopup => _showFindingImagePopup;
    }
}

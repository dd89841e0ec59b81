/*
 * Shared string constants: registry key paths for localization in the machine-wide and per-user
 * hives, the Sidexis application data subfolder suffix and a workspace section name.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class Constants
    {
        public const string SETUP_SOFTWARE_LOCALIZATION_KEY = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Evvovik\\SIDEXIS4\\Localize";
        public const string USER_SOFTWARE_LOCALIZATION_KEY = "HKEY_CURRENT_USER\\SOFTWARE\\Evvovik\\SIDEXIS4\\Localize";
    }

    public class CommonFolderConstants
    {
        public const string SidexisAppDataPostFix = "Evvovik\\Sidexis4";
    }

    // ReSharper disable once InconsistentNaming
    public class SectionConstants
    {
        public const string ExposureWorkSpace = "UiWorkspaceSelect_Exposure";
    }
}

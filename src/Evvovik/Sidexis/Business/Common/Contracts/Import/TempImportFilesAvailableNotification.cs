/*
 * Carries one settable folder path, which stays null until assigned.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public class TempImportFilesAvailableNotification
    {
        public string FolderPath { get; set; }

    }
}

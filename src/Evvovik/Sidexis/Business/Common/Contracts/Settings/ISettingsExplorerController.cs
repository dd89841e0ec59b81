/*
 * Controller with one command that saves pending settings changes and then closes.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Settings
{
    public interface ISettingsExplorerController
    {
        void SaveIfModifiedAndClose();
    }
}

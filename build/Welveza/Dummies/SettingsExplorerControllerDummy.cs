namespace WELVEZA.Dummies
{
    using Evvovik.Sidexis.Business.Common.Contracts.Settings;

    /// <summary>
    /// Dummy implementation of the ISettingsExplorerController interface.
    /// </summary>
    internal class SettingsExplorerControllerDummy : ISettingsExplorerController
    {
        /// <summary>
        /// Does nothing, so no settings are ever saved or closed through this controller.
        /// </summary>
        public void SaveIfModifiedAndClose()
        {
            return;
        }
    }
}

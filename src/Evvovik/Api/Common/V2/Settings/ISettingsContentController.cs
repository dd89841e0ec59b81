namespace Evvovik.Api.Common.V2.Settings
{
    public interface ISettingsContentController
    {
        /// <summary>
        /// Reports edit state so the host can enable saving.
        /// </summary>
        void UpdateState(bool isModified, bool isValid);

        void SaveIfModifiedAndClose();
    }
}

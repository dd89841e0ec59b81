using System.Collections.ObjectModel;

namespace Evvovik.Business.Sidexis3GApp.Contracts.IXGSettingsManagerModel
{
    /// <summary>
    /// supplies the GUI with commands to launch XG device settings dialogs
    /// </summary>
    public interface IXGSettingsManagerModel
    {
        /// <summary>
        /// Observable, so the GUI updates when buttons are added or removed.
        /// </summary>
        ObservableCollection<IXGSettingsItemModel> Items { get; }
    }

    /// <summary>
    /// Groups settings buttons; the GUI sorts items by these values.
    /// </summary>
    public enum XGSettingsCategorys
    {
        Device,
        Misc,
        DB
    }
}

using System.ComponentModel;

namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Editable settings page with modification, validation and restart state.
    /// </summary>
    public interface IContent : INotifyPropertyChanged
    {
        /// <summary>
        /// The view of the settings view model.
        /// </summary>
        object View { get; }

        /// <summary>
        /// Set when the user changes values; Save and Reset are expected to clear it.
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// Signals that saving this content needs a restart.
        /// </summary>
        bool IsRestartRequired { get; set; }

        /// <summary>
        /// Save is expected only while IsValid is true; ValidationError holds the reason otherwise.
        /// </summary>
        bool IsValid { get; }

        string ValidationError { get; set; }

        /// <summary>
        /// Persists the edited values.
        /// </summary>
        void Save();

        /// <summary>
        /// Discards unsaved changes.
        /// </summary>
        void Reset();

        /// <summary>
        /// Called when the settings view is closed.
        /// </summary>
        void Close();
    }
}

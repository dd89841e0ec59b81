// ReSharper disable once CheckNamespace

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// What an options dialog asks and what was answered: the chosen option (null when the dialog was closed without
    /// one) and the state of its checkbox, where it has one.
    /// </summary>
    public interface IOptionsDialogViewModel
    {
        void Initialize(OptionsDialogData dialogData, string checkboxLabel, int timeoutInSeconds);

        OptionsDialogData DialogData { get; }

        string CheckboxLabel { get; }

        /// <summary>
        /// Zero: no time limit. Once the time is up, the cancellation option is chosen.
        /// </summary>
        int TimeoutInSeconds { get; }

        bool IsChecked { get; set; }

        Option ChosenOption { get; }

        void Choose(Option option);
    }
}

using VelnoLin.Shell.Contracts.Dialog;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The question, options and checkbox of one options dialog, and its answer.
    /// </summary>
    public class OptionsDialogViewModel : IOptionsDialogViewModel
    {
        public OptionsDialogData DialogData { get; private set; }

        public string CheckboxLabel { get; private set; }

        public int TimeoutInSeconds { get; private set; }

        public bool IsChecked { get; set; }

        public Option ChosenOption { get; private set; }

        public void Initialize(OptionsDialogData dialogData, string checkboxLabel, int timeoutInSeconds)
        {
            DialogData = dialogData;
            CheckboxLabel = checkboxLabel;
            TimeoutInSeconds = timeoutInSeconds;
        }

        public void Choose(Option option)
        {
            ChosenOption = option;
        }
    }
}

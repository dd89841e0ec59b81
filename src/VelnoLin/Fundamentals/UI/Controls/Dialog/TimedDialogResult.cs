namespace VelnoLin.Fundamentals.UI.Controls.Dialog
{
    using VelnoLin.Shell.Contracts.Dialog;

    /// <summary>
    /// The answer of an options dialog with a time-out and a check box: the option chosen (null
    /// when the time ran out) and whether the box was ticked.
    /// </summary>
    public class TimedDialogResult
    {
        public TimedDialogResult(Option chosenOption, bool isChecked)
        {
            ChosenOption = chosenOption;
            IsChecked = isChecked;
        }

        public Option ChosenOption { get; }

        public bool IsChecked { get; }
    }
}

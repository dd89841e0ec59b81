namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    using System.Collections.Generic;
    using VelnoLin.Shell.Contracts.Dialog;

    /// <summary>
    /// An options dialog that also lists statements with check boxes.
    /// </summary>
    public class CheckedOptionsDialogData : OptionsDialogData
    {
        public CheckedOptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options,
            IReadOnlyCollection<CheckedOptionItem> checkedOptions, OptionsIcon icon)
            : base(caption, question, options, icon)
        {
            CheckedOptions = checkedOptions;
        }

        public IReadOnlyCollection<CheckedOptionItem> CheckedOptions { get; }
    }
}

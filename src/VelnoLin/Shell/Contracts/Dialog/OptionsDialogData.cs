/*
 * Bundles a dialog caption, question and option list into one immutable object. The three-argument
 * constructor leaves Icon at its type's default value.
 */
using System.Collections.Generic;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

namespace VelnoLin.Shell.Contracts.Dialog
{
    public class OptionsDialogData
    {
        public OptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options)
        {
            Question = question;
            Caption = caption;
            // The collection reference is stored as given, so later changes its owner makes show
            // through Options.
            Options = options;
        }

        public OptionsDialogData(string caption, string question, IReadOnlyCollection<Option> options, OptionsIcon icon)
            : this(caption, question, options)
        {
            Icon = icon;
        }

        public string Question { get; }
        public string Caption { get; }
        public IReadOnlyCollection<Option> Options { get; }
        public OptionsIcon Icon { get; }
    }
}

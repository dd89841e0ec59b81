namespace VelnoLin.Presentation.Common.Text;

using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts.Text;
using VelnoLin.Tools.Types;

/// <summary>
/// Encapsulates any necessary logic to show a dialog for entering text.
/// </summary>
public class TextInputDialogViewModel : NotifyPropertyChangedBase
{
    private string _text;

    private ICommand _applyButtonClickedCommand;

    private ICommand _abortButtonClickedCommand;

    /// <summary>
    /// Creates an instance of <see cref="TextInputDialogViewModel"/>.
    /// </summary>
    public TextInputDialogViewModel(Action<ITextInputDialogApplyParams> apply, Action abort)
    {
        ApplyButtonClickedCommand = new FenterixUICommand(() =>
        {
            // Text is read when the command runs, not when it is built, so the callback receives
            // whatever the user last typed.
            apply.Invoke(new TextInputDialogApplyParams()
            {
                Text = Text
            });
        });
        // The abort action is passed straight through, so the cancel button runs the caller's
        // cancel handling directly.
        AbortButtonClickedCommand = new FenterixUICommand(abort);
    }

    /// <summary>
    /// The text entered in the dialog.
    /// </summary>
    public string Text
    {
        get => _text;
        // The binding updates on every keystroke, so this setter runs per character; change
        // notification is raised only when the value differs.
        set => CompareSetRaiseProperty(ref _text, value);
    }

    /// <summary>
    /// Command executed when the apply button of the dialog is clicked.
    /// </summary>
    public ICommand ApplyButtonClickedCommand
    {
        get => _applyButtonClickedCommand;
        set => _applyButtonClickedCommand = value;
    }

    /// <summary>
    /// Command executed when the <see cref="TextInputDialogView.btnCancel"/> of the dialog is clicked.
    /// </summary>
    public ICommand AbortButtonClickedCommand
    {
        get => _abortButtonClickedCommand;
        set => _abortButtonClickedCommand = value;
    }
}

namespace VelnoLin.Presentation.Common.Text;

using System;
using System.Windows;
using VelnoLin.Presentation.Common.Contracts.Text;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Weak;

/// <summary>
/// Provides an interaction to let the user input text.
/// </summary>
public class TextInputProvider : ITextInputProvider
{
    private readonly IDialogService _dialogService;
    private string _popupCaption;
    private string _text;
    private WeakMulticastDelegate _interactionFinishedDelegates;
    private Action _onCancel;
    private IDialog _activeDialog;
    
    /// <summary>
    /// Creates an instance of <see cref="TextInputProvider"/>.
    /// </summary>
    public TextInputProvider(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    /// <summary>
    /// The caption of the dialog/popup that will be shown. The exact appearance of the caption is dependent on the
    /// implementation of <see cref="IDialogService"/>.
    /// </summary>
    public string PopupCaption
    {
        get => _popupCaption;
        set => _popupCaption = value;
    }

    /// <summary>
    /// The text to be shown in the input area.
    /// </summary>
    public string Text
    {
        get => _text;
        set => _text = value;
    }

    /// <summary>
    /// Invoked when the <see cref="TextInputDialogView.btnCancel"/> is clicked.
    /// </summary>
    public Action OnCancel
    {
        get => _onCancel;
        set => _onCancel = value;
    }

    /// <inheritdoc cref="ITextInputProvider.RegisterInputTextInteractionFinishedListener"/>
    public void RegisterInputTextInteractionFinishedListener(InputTextInteractionFinishedEventHandler inputTextInteractionFinishedListener)
    {
        _interactionFinishedDelegates = WeakMulticastDelegate.CombineUnique(_interactionFinishedDelegates, inputTextInteractionFinishedListener);
    }

    /// <summary>
    /// Triggers the <see cref="_interactionFinishedDelegates"/> with the given parameter newText.
    /// </summary>
    private void RaiseInteractionFinished(string newText, object? context)
    {
        var interactionFinished = _interactionFinishedDelegates;
        // Copied to a local first so a listener registered during the callback does not change the
        // list being invoked.
        interactionFinished?.InvokeSafe(new object[] { this, new InputTextInteractionFinishedEventArgs(newText, context) });
    }

    /// <inheritdoc cref="ITextInputProvider.RequestUserInput"/>
    public void RequestUserInput(string? oldText, object context)
    {
        ShowTextInputDialog(
            (text) =>
            {
                // Listeners are notified before Text is updated, so during the callback Text still
                // holds the previous value.
                RaiseInteractionFinished(text, context);
                Text = (text);
            },
            OnCancel,
            oldText);
    }

    private void ShowTextInputDialog(Action<string> onApply, Action? onCancel, string initialText = null)
    {
        var textInputDialog = new TextInputDialogView(new TextInputDialogViewModel(
            (result) =>
            {
                // Applying always closes the dialog afterwards, even when the callback throws.
                WrapAction(() => onApply.Invoke(result.Text));
            },
            () =>
            {
                // onCancel may be null; the dialog still closes because WrapAction tolerates a
                // null action.
                WrapAction(onCancel);
            })
        {
            Text = initialText
        });

        // Only one dialog is tracked; a dialog still open from an earlier request is closed before
        // a new one replaces it.
        _activeDialog?.Close();

        // Created here and only shown on the next line, so a callback can already reach the new
        // dialog through _activeDialog.
        _activeDialog = _dialogService.CreateModalDialog(textInputDialog, PopupCaption, null, false);
        _activeDialog!.Show();
    }

    private void WrapAction(Action action)
    {
        try
        {
            action?.Invoke();
        }
        finally
        {
            // Closes the dialog that is active when the button runs, which is the latest one
            // because each request closes the previous dialog first.
            _activeDialog?.Close();
        }
    }
}

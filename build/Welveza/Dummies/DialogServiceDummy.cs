/*
 * Satisfies the dialog service contract without showing any UI: both option dialog overloads yield
 * the default value of their result types, modal dialog creation and the password dialog yield
 * null, and both user message overloads discard their input.
 */
using System;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Shell.Contracts.Dialog;

namespace WELVEZA.Dummies
{
    public class DialogServiceDummy : IDialogService
    {
        public Option ShowOptionsDialog(OptionsDialogData dialogData)
        {
            return default(Option);
        }

        public TimedDialogResult ShowOptionsDialog(OptionsDialogData dialogData, bool isTimerEnabled, int timeout, string id, string checkboxLabel)
        {
            return default(TimedDialogResult);
        }

        /// <summary>
        /// No dialog object is ever built, so callers that go on to use the returned dialog get
        /// null whatever content, caption or callbacks they pass.
        /// </summary>
        public IDialog CreateModalDialog(System.Windows.UIElement dialogContent, string caption = null, Action onClickToBackground = null, bool useTransparentBackground = false)
        {
            return null;
        }

        public bool? ShowPasswordDialog(PasswordDialogData dialogData)
        {
            return null;
        }

        public void ShowUserMessage(string caption, string message, OptionsIcon icon = OptionsIcon.None)
        {
        }

        public void ShowUserMessage(string caption, string message)
        {
        }
    }
}

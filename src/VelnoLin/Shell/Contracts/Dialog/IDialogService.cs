using System;
using System.Windows;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;

// ReSharper disable CheckNamespace

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// Central entry point for showing option, modal, password and message dialogs.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        ///     Show a dialog with the given dialog data.
        /// </summary>
        /// <param name="dialogData">Dialog data to show</param>
        /// <returns>The chosen option.</returns>
        Option ShowOptionsDialog(OptionsDialogData dialogData);

        /// <summary>
        /// Show a options dialog with given data, incl. timer settings
        /// </summary>
        /// <param name="dialogData">Dialog data to show</param>
        /// <param name="isTimerEnabled">True to enable timeout</param>
        /// <param name="timeout">Timeout in seconds</param>
        /// <param name="id">Id of the dialog</param>
        /// <param name="checkboxLabel">Display checkbox with the provided label</param>
        /// <returns>The ChooseOption and IsChecked</returns>
        TimedDialogResult ShowOptionsDialog(OptionsDialogData dialogData, bool isTimerEnabled, int timeout, string id, string checkboxLabel);

        /// <summary>
        /// Create a modal dialog.
        /// Note: Everything in the dialog should be clickable, also content which has no possibility to get the focus.
        /// </summary>
        /// <param name="dialogContent">Content of the dialog</param>
        /// <param name="caption">caption of the dialog window</param>
        /// <param name="onClickToBackground">Action wich will be called when the user clicks to the dialog background</param>
        /// <param name="useTransparentBackground">True to use a transparent background, else false</param>
        /// <returns>Modaldialog.</returns>
        IDialog CreateModalDialog(UIElement dialogContent, string caption = null, Action onClickToBackground = null, bool useTransparentBackground = false);

        /// <summary>
        /// Show a password dialog, where you can enter an password.
        /// </summary>
        /// <param name="dialogData">Data for the password dialog</param>
        /// <returns>True if the user in the dialog presses the OK button, false if he cancels the dialog, null if he closes the dialog via the x button </returns>
        bool? ShowPasswordDialog(PasswordDialogData dialogData);

        /// <summary>
        /// Lets the caller pick the icon; defaults to Information.
        /// </summary>
        void ShowUserMessage(string caption, string message, OptionsIcon icon = OptionsIcon.Information);
        /// <summary>
        /// Overload without an icon argument; callers passing only caption and message bind here
        /// rather than to the defaulted one.
        /// </summary>
        void ShowUserMessage(string caption, string message);
    }
}

/*
 * Adapts the API's user-input calls to the framework's services: input locks, message boxes,
 * option dialogs and modal dialogs. Each framework service is obtained through its factory at call
 * time rather than at construction. Option dialogs map the framework's chosen option back to the
 * caller's callback by list position.
 */
using System;
using System.Linq;
using System.Windows;

using VelnoLin.Business.Model.Contracts.Events;

using Evvovik.Api.Common.V1.Shell;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.UserInput;

using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;
using IDialog = Evvovik.Api.Common.V1.Shell.IDialog;
using IUserInputController = Evvovik.Api.Common.V1.Shell.IUserInputController;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class UserInputController : IUserInputController
    {
        /// <summary>
        /// Factories are held instead of services, and each public method invokes the one it needs
        /// on every call.
        /// </summary>
        private readonly Func<IConfirmMessageController> _fenterixConfirmMessageControllerFactory;
        private readonly Func<IDialogService> _fenterixDialogServiceFactory;
        private readonly Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> _fenterixUserInputControllerFactory;

        public UserInputController(Func<IConfirmMessageController> fenterixConfirmMessageControllerFactory, Func<IDialogService> fenterixDialogServiceFactory, Func<VelnoLin.Shell.Contracts.UserInput.IUserInputController> fenterixUserInputControllerFactory)
        {
            _fenterixConfirmMessageControllerFactory = fenterixConfirmMessageControllerFactory;
            _fenterixDialogServiceFactory = fenterixDialogServiceFactory;
            _fenterixUserInputControllerFactory = fenterixUserInputControllerFactory;
        }

        public IDisposable Lock()
        {
            return _fenterixUserInputControllerFactory().Lock();
        }

        public IDisposable Lock(Func<IDisposable, UIElement> viewFactory)
        {
            // The lambda forwards to viewFactory the disposable that the framework's lock passes
            // in.
            return _fenterixUserInputControllerFactory().Lock(disposable => viewFactory(disposable));
        }

        public void ShowMessage(string caption, string messageText)
        {
            // ConfirmMessage takes the text first and the caption second, the reverse of this
            // method's parameters.
            _fenterixConfirmMessageControllerFactory().Show(new ConfirmMessage(messageText, caption));
        }

        public void ShowOptionsDialog(string caption, string question, Action cancelledCallback = null, params DialogOption[] options)
        {
            // ToList keeps the order of options, so an index in fenterixOptions matches the same
            // index in options.
            var fenterixOptions = options.Select(it => new Option(it.Description)).ToList();
            var fenterixSelected =_fenterixDialogServiceFactory().ShowOptionsDialog(new OptionsDialogData(caption, question, fenterixOptions));
            // A null result means no option was chosen. The optional cancel callback runs and no
            // option callback does.
            if (fenterixSelected == null)
            {
                cancelledCallback?.Invoke();
                return;
            }

            // Example: with options [Save, Discard], picking "Discard" returns the second Option,
            // so IndexOf gives 1 and options[1].Callback runs.
            var selectedIndex = fenterixOptions.IndexOf(fenterixSelected);
            // ReSharper disable once PossibleNullReferenceException
            options[selectedIndex].Callback();
        }

        public IDialog CreateModalDialog(UIElement dialogContent, string caption = null)
        {
            // The framework dialog is wrapped so callers only see the API's IDialog.
            return new DialogWrapper(_fenterixDialogServiceFactory().CreateModalDialog(dialogContent, caption));
        }
    }

    /// <summary>
    /// Forwards Show and Close straight to the framework dialog it wraps.
    /// </summary>
    internal class DialogWrapper : IDialog
    {
        private readonly VelnoLin.Shell.Contracts.Dialog.IDialog _fenterixDialog;

        public DialogWrapper(VelnoLin.Shell.Contracts.Dialog.IDialog fenterixDialog)
        {
            _fenterixDialog = fenterixDialog;
        }

        public void Show()
        {
            _fenterixDialog.Show();
        }

        public void Close()
        {
            _fenterixDialog.Close();
        }
    }
}

/*
 * Gives API callers input locks, messages, option dialogs and modal dialogs, built on shell
 * services. Each service is obtained from its factory at the moment of the call rather than at
 * construction.
 */
using System;
using System.Linq;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Api.Common.V2.Internal.Shell
{
    internal class UserInputController : Evvovik.Api.Common.V2.Shell.IUserInputController
    {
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
            return _fenterixUserInputControllerFactory().Lock(null, false, false);
        }

        /// <summary>
        /// Same as the overload above, except that the view factory is passed through to the shell
        /// lock instead of null.
        /// </summary>
        public IDisposable Lock(Func<IDisposable, UIElement> viewFactory)
        {
            return _fenterixUserInputControllerFactory().Lock(viewFactory, false, false);
        }

        public void ShowMessage(string caption, string messageText)
        {
            // The API takes the caption first, while ConfirmMessage takes the text first and the
            // caption second.
            _fenterixConfirmMessageControllerFactory().Show(new ConfirmMessage(messageText, caption));
        }

        public void ShowOptionsDialog(string caption, string question, Action cancelledCallback = null, params DialogOption[] options)
        {
            // Each API option becomes a shell option carrying only its description. The list keeps
            // the original order, so an index in it maps back to options.
            var convertedOptions = options.Select(it => new Option(it.Description)).ToList();
            var result = _fenterixDialogServiceFactory().ShowOptionsDialog(new OptionsDialogData(caption, question, convertedOptions));

            // A null result means no option was chosen, and the cancelled callback runs only if
            // one was given.
            if (result == null)
            {
                cancelledCallback?.Invoke();
                return;
            }

            // With options A, B and C, choosing B gives index 1, so B's callback runs.
            var selectedOptionIndex = convertedOptions.IndexOf(result);

            options[selectedOptionIndex].Callback();
        }

        public Evvovik.Api.Common.V2.Shell.IDialog CreateModalDialog(UIElement dialogContent, string caption = null)
        {
            // Each call creates and wraps a new shell modal dialog, and showing it is left to the
            // caller.
            return new DialogWrapper(_fenterixDialogServiceFactory().CreateModalDialog(dialogContent, caption));
        }
    }
}

/*
 * Entry points for user interaction: locking input, showing messages or option dialogs, and
 * creating modal dialogs returned as IDialog.
 */
using System;
using System.Windows;

namespace Evvovik.Api.Common.V1.Shell
{
    public interface IUserInputController
    {
        IDisposable Lock();

        /// <summary>
        /// The factory receives the lock's IDisposable and returns the UIElement for the locked
        /// state.
        /// </summary>
        IDisposable Lock(Func<IDisposable, UIElement> viewFactory);

        void ShowMessage(string caption, string messageText);

        /// <summary>
        /// cancelledCallback is separate from the params options, so cancelling has its own path.
        /// </summary>
        void ShowOptionsDialog(string caption, string question, Action cancelledCallback, params DialogOption[] options);

        IDialog CreateModalDialog(UIElement dialogContent, string caption = null);
    }
}

/*
 * Implements IConfirmMessageController by showing a ConfirmInfoMessageView through the user input
 * controller's Lock. The view model's confirm command disposes the lock handle, so confirming ends
 * the lock. Nothing is shown when the application runs in silent mode.
 */
using System;
using System.Linq;
using System.Windows;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Presentation.Sidexis3GApp.ConfirmMessage
{
    /// <summary>
    /// Class which shows confirm messages to the user.
    /// </summary>
    public class ConfirmMessageController : IConfirmMessageController
    {
        #region Fields
        /// <summary>
        /// UserInput Controller
        /// </summary>
        private readonly IUserInputController _userInputController;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmMessageController" /> class.
        /// </summary>
        public ConfirmMessageController(IUserInputController userInputController)
        {
            _userInputController = userInputController;
        }

        #endregion

        #region IConfirmMessageController Members

        public void Show(VelnoLin.Business.Model.Contracts.Events.ConfirmMessage message)
        {
            // In silent mode the message is dropped without any UI and without calling onConfirm.
            if (ApplicationMode.IsSilent)
            {
                return;
            }

            // show info message 
            _userInputController.Lock(
                lockHandle => new ConfirmInfoMessageView(
                    new ConfirmInfoMessageViewModel(
                        message.Messages.Aggregate((cur, next) => cur + Environment.NewLine + next),
                        lockHandle.Dispose,
                        message.Caption))
                {
                    // The message lines are joined with Environment.NewLine, e.g. ["A", "B"]
                    // becomes "A" + NewLine + "B". Aggregate throws on an empty Messages sequence.
                    // A null Caption makes the view model fall back to ApplicationInfo.Product.
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch
                },
                false,
                false
                );
        }

        #endregion
    }

}

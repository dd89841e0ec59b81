using System;
using VelnoLin.Infrastructure.Core.Assertions;

namespace Evvovik.Api.Planning.V3.Configuration
{
    /// <summary>
    /// A class as part of the siso scale Plan and Treat extensibility framework that allows you to determine if a workspace can close or not during the SafeClose method of Plan and Treat.
    /// </summary>
    public class WorkspaceCloseResult
    {
        #region Public members

        /// <summary>
        /// Factory function that creates a WorkspaceCloseResult reporting that the closing operation should be continued.
        /// </summary>
        public static WorkspaceCloseResult CanClose()
        {
            // Leaves the objection callback null, which is exactly what IsAllowedToClose checks
            // for.
            return new WorkspaceCloseResult();
        }

        /// <summary>
        /// Factory function that creates a WorkspaceCloseResult reporting that the closing operation should be aborted. 
        /// </summary>
        /// <param name="getLocalizedObjectionMessage">Function that retrieves the localized objection message. This will be placed in the MessageBox guided the interaction.</param>
        public static WorkspaceCloseResult CanNotClose(Func<string> getLocalizedObjectionMessage)
        {
            // A null callback is rejected, because it would be read as permission to close.
            Assertion.NotNull(getLocalizedObjectionMessage, () => getLocalizedObjectionMessage);
            return new WorkspaceCloseResult(getLocalizedObjectionMessage);
        }

        #endregion

        #region ctor

        /// <summary>
        /// Both constructors are private, so only the two factories can create results and the
        /// callback is fixed once set.
        /// </summary>
        private WorkspaceCloseResult() { }
        private WorkspaceCloseResult(Func<string> getLocalizedObjectionMessage)
        {
            GetLocalizedObjectionMessage = getLocalizedObjectionMessage;
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// True only when no objection callback was given; the message itself is produced later,
        /// only when the callback is invoked.
        /// </summary>
        internal bool IsAllowedToClose { get { return GetLocalizedObjectionMessage == null; } }
        internal Func<string> GetLocalizedObjectionMessage { get; private set; }

        #endregion
    }
}

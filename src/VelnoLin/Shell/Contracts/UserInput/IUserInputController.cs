using System;

namespace VelnoLin.Shell.Contracts.UserInput
{
    /// <summary>
    /// Interface for IInteractiveServiceImplementation
    /// </summary>
    public interface IUserInputController
    {
        /// <summary>
        /// Lock the shell regarding to interactive service conditions.
        /// </summary>
        /// <param name="viewFactory">Function which creates the view which should be shown while the UI is locked.</param>
        /// <param name="deactivateMainWindow">if true deactivate the main window</param>
        /// <param name="isAppClosable">true if the shell could be closed while it's locked</param>
        /// <returns>The disposable which represents the locking.</returns>
        IDisposable Lock(Func<IDisposable, object> viewFactory = null, bool deactivateMainWindow = false, bool isAppClosable = false);

        /// <summary>
        /// Lock the ui for a given duration
        /// </summary>
        /// <returns></returns>
        IDisposable LockWithProgress();

        /// <summary>
        /// Lock the UI without disturbing his visibility 
        /// </summary>
        /// <returns></returns>
        IDisposable LockWithNotActivatableMainWindow();

        /// <summary>
        /// True while at least one lock is held.
        /// </summary>
        bool IsUiLocked();
    }
}

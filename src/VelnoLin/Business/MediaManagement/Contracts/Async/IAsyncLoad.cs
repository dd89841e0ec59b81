/*
 * Event-based asynchronous load. LoadAsync starts it, LoadAsyncCancel requests cancellation, and
 * progress and completion come through the standard ComponentModel events.
 */
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.Async
{
    public interface IAsyncLoad
    {
        event AsyncCompletedEventHandler LoadCompleted;
        event ProgressChangedEventHandler LoadProgressChanged;

        void LoadAsync();

        void LoadAsyncCancel();
    }
}

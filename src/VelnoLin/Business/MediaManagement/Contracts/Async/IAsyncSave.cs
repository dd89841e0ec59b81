/*
 * Event-based asynchronous save with cancellation, progress and completion events, plus an integer
 * SaveStatus whose meaning is set by the implementation.
 */
using System.ComponentModel;

namespace VelnoLin.Business.MediaManagement.Contracts.Async
{
    public interface IAsyncSave
    {
        event AsyncCompletedEventHandler SaveCompleted;
        event ProgressChangedEventHandler SaveProgressChanged;

        int SaveStatus { get; }

        void SaveAsync();

        void SaveAsyncCancel();
    }
}

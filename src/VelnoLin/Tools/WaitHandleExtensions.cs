using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools;

public static class WaitHandleExtensions
{
    public static Task<bool> GetWaitTask(this WaitHandle handle, int timeout = -1)
    {
        if (handle == null) throw new ArgumentNullException(nameof(handle));

        // timeout will never occur if negative value is provided
        TaskCompletionSource<bool> tcs = new();

        // because we're processing on different threads for each
        // WaitHandle, this supports passing in a different timeout
        // for each and getting a separate result
        var locker = new object();
        lock (locker)
        {
            RegisteredWaitHandle? callbackHandle = null;
            try
            {
                callbackHandle =
                    // callback to trigger on timeout or signal event occurs
                    ThreadPool.RegisterWaitForSingleObject(
                       handle,
                       (state, timedOut) =>
                       {
                           // Registered with executeOnlyOnce, so this runs once; true means
                           // signalled, false means the timeout elapsed.
                           tcs.SetResult(!timedOut);
                           try
                           {
                               // Blocks until the registering thread leaves the outer lock, so
                               // callbackHandle has been assigned before Unregister runs.
                               Monitor.Enter(locker);
                               callbackHandle?.Unregister(null);
                           }
                           catch (ObjectDisposedException)
                           {
                               // happens, still continue
                           }
                           finally
                           {
                               // Exit only if Enter succeeded.
                               if (Monitor.IsEntered(locker))
                                   Monitor.Exit(locker);
                           }
                       },
                       null,
                       timeout,
                       true);
            }
            catch (ObjectDisposedException)
            {
                throw new ObjectDisposedException(nameof(WaitHandle));
            }
        }

        return tcs.Task;
    }

    public static async Task<bool> GetWaitTask(this WaitHandle handle, int timeout, CancellationToken cancellationToken)
    {
        if (handle == null) throw new ArgumentNullException(nameof(handle));
        var cancellationTask = new TaskCompletionSource<bool>();
        var waitTask = handle.GetWaitTask(timeout);
        // An already cancelled token throws before waiting.
        cancellationToken.ThrowIfCancellationRequested();
        using var registration = cancellationToken.Register(s => ((TaskCompletionSource<bool>)s!).SetResult(true), cancellationTask);
        // Wait for either the signal or the cancellation request.
        var task = await Task.WhenAny(waitTask, cancellationTask.Task).ConfigureAwait(false);
        // Cancellation takes precedence even when the signal arrived at the same time.
        cancellationToken.ThrowIfCancellationRequested();
        // Reaching here means the token was not cancelled, so waitTask finished and Result does
        // not block.
        return waitTask.Result;
    }
}

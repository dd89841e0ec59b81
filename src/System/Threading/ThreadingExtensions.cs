using System.Threading;

namespace System.Threading;

/// <summary>
/// Extensions for working with multi-threading.
/// </summary>
/// <remarks>
/// This class is not recognized by code or intellisense in a lot of cases unless it is public.
/// </remarks>
public static class ThreadingExtensions
{
    /// <summary>
    /// Executes <paramref name="action"/> within <see cref="ReaderWriterLockSlim.EnterReadLock"/> and <see
    /// cref="ReaderWriterLockSlim.ExitReadLock"/>.
    /// </summary>
    /// <param name="lockSlim"></param>
    /// <param name="action"></param>
    public static void Read(this ReaderWriterLockSlim lockSlim, Action action)
        => lockSlim.Read<object?>(() =>
        {
            // Runs inside the generic overload, so the lock is taken and released exactly once;
            // the null result exists only to satisfy Func<T>.
            action();
            return null;
        });

    /// <summary>
    /// Executes <paramref name="function"/> within <see cref="ReaderWriterLockSlim.EnterReadLock"/> and <see
    /// cref="ReaderWriterLockSlim.ExitReadLock"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="lockSlim"></param>
    /// <param name="function"></param>
    /// <returns></returns>
    public static T? Read<T>(this ReaderWriterLockSlim lockSlim, Func<T> function)
    {
        // Taken before the try, so that when EnterReadLock throws (for example on recursion under
        // the default no-recursion policy) no read lock is released that this call did not take.
        lockSlim.EnterReadLock();

        try
        {
            // The result is computed while the read lock is held and returned after the finally
            // releases it, so it must not depend on the lock staying held.
            return function();
        }
        finally
        {
            lockSlim.ExitReadLock();
        }
    }

    /// <summary>
    /// Executes <paramref name="action"/> within <see cref="ReaderWriterLockSlim.EnterWriteLock"/> and <see
    /// cref="ReaderWriterLockSlim.ExitWriteLock"/>.
    /// </summary>
    /// <param name="lockSlim"></param>
    /// <param name="action"></param>
    public static void Write(this ReaderWriterLockSlim lockSlim, Action action)
        => lockSlim.Write<object?>(() =>
        {
            action();
            return null;
        });

    /// <summary>
    /// Executes <paramref name="function"/> within <see cref="ReaderWriterLockSlim.EnterWriteLock"/> and <see
    /// cref="ReaderWriterLockSlim.ExitWriteLock"/>.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="lockSlim"></param>
    /// <param name="function"></param>
    /// <returns></returns>
    public static T? Write<T>(this ReaderWriterLockSlim lockSlim, Func<T> function)
    {
        // Taken before the try, as in Read, so a failed EnterWriteLock releases no write lock.
        lockSlim.EnterWriteLock();

        try
        {
            // Exceptions from the function propagate, but the write lock is always released first.
            return function();
        }
        finally
        {
            lockSlim.ExitWriteLock();
        }
    }
}

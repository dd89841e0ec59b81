/*
 * Takes one or more lock requests from an ILocker and returns a disposable container whose
 * disposal releases those same requests. Each Acquire method takes the locks first, then builds
 * the container with a release callback bound to that locker and those requests. The async
 * variants run Acquire on the thread pool.
 */
using VelnoLin.Business.Model.Contracts.Locking;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Business.Model.Locking
{
    internal class LockContainer : ILockContainer
    {
        /// <summary>
        /// Set to null after the first Dispose, so disposing again does not release a second time.
        /// </summary>
        private Action _releaseAction;

        private readonly IEnumerable<LockRequest> _requests;

        private LockContainer(IEnumerable<LockRequest> requests, Action releaseAction)
        {
            _requests = requests;
            _releaseAction = releaseAction;
        }

        public IEnumerable<LockRequest> Requests => _requests;

        public void Dispose()
        {
            _releaseAction?.Invoke();
            _releaseAction = null;
        }

        public static ILockContainer Acquire(ILocker locker, IEnumerable<LockRequest> requests)
        {
            // Copying the sequence to an array makes the acquire, the Requests property and the
            // release all use the same requests.
            var requestArray = requests.ToArray();
            locker.AcquireLocks(requestArray);

            return new LockContainer(requestArray, () =>
            {
                locker.ReleaseLocks(requestArray);
            });
        }

        public static ILockContainer Acquire(ILocker locker, LockRequest request)
        {
            locker.AcquireLock(request);

            return new LockContainer(new[] { request }, () =>
            {
                locker.ReleaseLock(request);
            });
        }

        public static Task<ILockContainer> AcquireAsync(ILocker locker, LockRequest request, CancellationToken cancellationToken = default)
        {
            // The token can only cancel the task before it starts, because Acquire never receives
            // it.
            return Task.Run(() => Acquire(locker, request), cancellationToken);
        }

        public static Task<ILockContainer> AcquireAsync(ILocker locker, IEnumerable<LockRequest> requests, CancellationToken cancellationToken = default)
        {
            return Task.Run(() => Acquire(locker, requests), cancellationToken);
        }
    }
}

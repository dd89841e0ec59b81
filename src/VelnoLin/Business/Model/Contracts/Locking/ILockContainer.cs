using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// A container that holds many <see cref="LockRequest"/> instances that were acquired via <see cref="ILocker.Acquire(IEnumerable{LockRequest})"/> or <see cref="ILocker.AcquireAsync(IEnumerable{LockRequest},System.Threading.CancellationToken)"/>
    /// </summary>
    public interface ILockContainer : IDisposable
    {
        /// <summary>
        /// All <see cref="LockRequest"/> instances that were acquired
        /// </summary>
        IEnumerable<LockRequest> Requests { get; }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VelnoLin.Business.Model.Contracts.Locking
{
    /// <summary>
    /// Indicates the lock/locker caused an error during the operation.
    /// </summary>
    public class LockException : Exception
    {
        /// <summary>
        /// Never null, so BlockingLockInfos can be enumerated without a check even after the
        /// serialization constructor.
        /// </summary>
        private readonly List<BlockingLockInfo> _blockingLockInfos = new List<BlockingLockInfo>();

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class.
        /// </summary>
        public LockException()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class.
        /// </summary>
        /// <param name="message">The message of the <see cref="LockException"/>.</param>
        public LockException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class.
        /// </summary>
        /// <param name="message">The message of the <see cref="LockException"/>.</param>
        /// <param name="innerException">The inner <see cref="Exception"/> of the <see cref="LockException"/>.</param>
        public LockException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class. 
        /// </summary>
        /// <param name="blockingLockInfos">The infos of locks that are causing the execution to be impossible.</param>
        /// <param name="lockerValidationState">Indicates the state of the locker.</param>
        public LockException(IEnumerable<BlockingLockInfo> blockingLockInfos, LockerValidationState lockerValidationState)
        {
            if (blockingLockInfos != null)
            {
                // Null infos are dropped; a null sequence leaves the list empty.
                _blockingLockInfos.AddRange(blockingLockInfos.Where(blockingLockInfo => blockingLockInfo != null));
            }

            // Only the constructors taking blocking infos set the state; the others leave its
            // default value.
            LockerValidationState = lockerValidationState;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class. 
        /// </summary>
        /// <param name="message">The message of the <see cref="LockException"/>.</param>
        /// <param name="blockingLockInfos">The infos of locks that are causing the execution to be impossible.</param>
        /// <param name="lockerValidationState">Indicates the state of the locker.</param>
        public LockException(string message, IEnumerable<BlockingLockInfo> blockingLockInfos, LockerValidationState lockerValidationState)
            :base(message)
        {
            if (blockingLockInfos != null)
            {
                _blockingLockInfos.AddRange(blockingLockInfos.Where(blockingLockInfo => blockingLockInfo != null));
            }

            LockerValidationState = lockerValidationState;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class. 
        /// </summary>
        /// <param name="message">The message of the <see cref="LockException"/>.</param>
        /// <param name="innerException">The inner <see cref="Exception"/> of the <see cref="LockException"/>.</param>
        /// <param name="blockingLockInfos">The infos of locks that are causing the execution to be impossible.</param>
        /// <param name="lockerValidationState">Indicates the state of the locker.</param>
        public LockException(string message, Exception innerException, IList<BlockingLockInfo> blockingLockInfos, LockerValidationState lockerValidationState)
            : base(message, innerException)
        {
            if (blockingLockInfos != null)
            {
                _blockingLockInfos.AddRange(blockingLockInfos.Where(blockingLockInfo => blockingLockInfo != null));
            }

            LockerValidationState = lockerValidationState;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="LockException"/> class. 
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized data for the <see cref="LockException"/> being thrown.</param>
        /// <param name="context">The context for the <see cref="LockException"/>.</param>
        protected LockException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets a list of infos that are blocking another lock, and hence are locking down an operation.
        /// </summary>
        public IReadOnlyList<BlockingLockInfo> BlockingLockInfos => _blockingLockInfos;

        /// <summary>
        /// Gets the locker validation state, that caused the exception to be thrown.
        /// </summary>
        public LockerValidationState LockerValidationState { get; }
    }
}

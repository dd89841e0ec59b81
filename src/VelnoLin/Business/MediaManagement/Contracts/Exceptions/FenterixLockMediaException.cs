/*
 * Signals that a media item could not be locked. Constructors either take a caller's message or
 * build one by formatting a media model or Guid into "Media could not be locked: {0}", and some
 * also wrap an inner exception. A protected constructor rebuilds the exception from serialized
 * data.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixLockMediaException : FenterixBaseException
    {
        #region C'tor

        public FenterixLockMediaException()
            : base(@"A media model could not be locked")
        {
        }


        public FenterixLockMediaException(String message) : base(message)
        {
        }


        /// <summary>
        /// string.Format uses the model's ToString for the message text, and a null model leaves
        /// the placeholder empty.
        /// </summary>
        public FenterixLockMediaException(IMediaBaseModel mediaBaseModel)
            : base(string.Format(@"Media could not be locked: {0}", mediaBaseModel))
        {
        }


        public FenterixLockMediaException(Guid mediaGuid)
            : base(string.Format(@"Media could not be locked: {0}", mediaGuid))
        {
        }


        public FenterixLockMediaException(String message, Exception innerException)
            : base(message, innerException)
        {
        }


        public FenterixLockMediaException(IMediaBaseModel mediaBaseModel, Exception innerException)
            : base(string.Format(@"Media could not be locked: {0}", mediaBaseModel), innerException)
        {
        }


        /// <summary>
        /// Runtime serialization calls this when deserializing, and callers must hold the
        /// serialization formatter permission.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixLockMediaException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
    }
}

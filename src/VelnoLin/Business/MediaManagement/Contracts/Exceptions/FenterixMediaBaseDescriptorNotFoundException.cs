using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Security.Permissions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    /// <summary>
    /// Refers to unavailabe Media Descriptor in <see cref="IMediaService"/> ans <see cref="IMediaServiceExchange"/>
    /// </summary>
    [Serializable]
    public class FenterixMediaBaseDescriptorNotFoundException : FenterixBaseException
    {
        private string _logicalName;

        /// <summary>
        /// No base message is passed, so the text comes only from the Message override.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public FenterixMediaBaseDescriptorNotFoundException(string logicalName)
        {
            _logicalName = logicalName;
        }

        /// <summary>
        /// An FenterixBaseException is never used for control flow. <br />
        /// It indicates an unusual situation where some logical precondition did not hold and normal operation could not continue.
        /// </summary>
        public override string Message
        {
            // A null logical name shows up as empty quotes.
            get { return "Couldn't find the media descriptor entity, logical name = '" + _logicalName + "'"; }
        }
    }
}

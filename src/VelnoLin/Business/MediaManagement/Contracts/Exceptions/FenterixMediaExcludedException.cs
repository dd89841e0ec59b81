/*
 * Exception that holds the IMediaBaseModel it concerns, builds its message from that model and
 * keeps the model across serialization. GetObjectData writes the model under the key
 * "MediaBaseModel", and the protected serialization constructor reads the same key back, so the
 * two must stay in step.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Exceptions;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixMediaExcludedException : FenterixBaseException
    {
        private IMediaBaseModel _mediaBaseModel;

        public FenterixMediaExcludedException(IMediaBaseModel mediaBaseModel)
        {
            _mediaBaseModel = mediaBaseModel;
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixMediaExcludedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _mediaBaseModel =
                (IMediaBaseModel)info.GetValue("MediaBaseModel", typeof(IMediaBaseModel));
        }

        public IMediaBaseModel MediaBaseModel
        {
            get { return _mediaBaseModel; }
        }

        /// <summary>
        /// An FenterixBaseException is never used for control flow. <br />
        /// It indicates an unusual situation where some logical precondition did not hold and normal operation could not continue.
        /// </summary>
        public override string Message
        {
            // A null model still yields a message, with the text null in its place, so reading
            // Message never throws for a missing model.
            get { return "The MediaBaseModel '" + (MediaBaseModel != null ? MediaBaseModel.ToString() : "null") + "' is excluded from the system."; }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Calling the base first keeps the standard exception fields; the model is then stored
            // under the key the serialization constructor reads.
            info.AddValue("MediaBaseModel", MediaBaseModel);
        }
    }
}

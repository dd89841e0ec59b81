/*
 * Exception naming an IMediaBaseModel that is outsourced; it keeps that model, formats its message
 * from it and carries it through serialization. The model is stored under the key "MediaBaseModel"
 * in GetObjectData and read back under the same key by the protected constructor.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Exceptions;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixMediaOutsourcedException : FenterixBaseException
    {
        /// <summary>
        /// Readonly, so the model is fixed once either constructor has set it.
        /// </summary>
        private readonly IMediaBaseModel _mediaBaseModel;

        public FenterixMediaOutsourcedException(IMediaBaseModel mediaBaseModel)
        {
            _mediaBaseModel = mediaBaseModel;
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixMediaOutsourcedException(SerializationInfo info, StreamingContext context)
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
            // Falls back to the text null when no model was given, so building the message never
            // dereferences null.
            get { return "The MediaBaseModel '" + (MediaBaseModel != null ? MediaBaseModel.ToString() : "null") + "' is outsourced"; }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call keeps the standard exception fields in the serialized data.
            base.GetObjectData(info, context);
            info.AddValue("MediaBaseModel", MediaBaseModel);
        }
    }
}

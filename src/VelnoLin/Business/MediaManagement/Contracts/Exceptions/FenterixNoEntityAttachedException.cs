/*
 * Invalid-data exception, derived from FenterixInvalidDataException, naming an IMediaBaseModel
 * that has no entity attached; it stores the model, puts it in its message and carries it through
 * serialization under the key "MediaBaseModel".
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    [Serializable]
    public class FenterixNoEntityAttachedException : FenterixInvalidDataException
    {
        private IMediaBaseModel _mediaBaseModel;

        public FenterixNoEntityAttachedException(IMediaBaseModel mediaBaseModel)
        {
            _mediaBaseModel = mediaBaseModel;
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        protected FenterixNoEntityAttachedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads back the key written by GetObjectData; renaming either side breaks
            // deserializing stored exceptions.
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
            // The null check means a missing model shows as null instead of throwing, e.g. "No
            // entity attached, MediaBaseModel = 'null'".
            get { return String.Format("No entity attached, MediaBaseModel = '{0}'", MediaBaseModel != null ? MediaBaseModel.ToString() : "null"); }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The base call runs first so the invalid-data exception's own state is kept alongside
            // the model.
            info.AddValue("MediaBaseModel", MediaBaseModel);
        }
    }
}

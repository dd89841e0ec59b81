/*
 * Exception reporting a failed relocation of a media item identified by its IMediaSummary. The
 * Message override and the base message from the inner-exception constructor both come from the
 * same static formatter, which names the media and its outsourced file.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace VelnoLin.Business.MediaManagement.Contracts.Exceptions
{
    public class FenterixMediaRelocationException : FenterixBaseException
    {
        private IMediaSummary _mediaSummary;

        /// <summary>
        /// This constructor passes no message to the base, so only the Message override supplies
        /// text.
        /// </summary>
        public FenterixMediaRelocationException(IMediaSummary mediaSummary)
        {
            _mediaSummary = mediaSummary;
        }

        public FenterixMediaRelocationException(IMediaSummary mediaSummary, Exception innerException)
            : base(GetMessageFromMedia(mediaSummary), innerException)
        {
            _mediaSummary = mediaSummary;
        }

        public IMediaSummary MediaSummary
        {
            get { return _mediaSummary; }
        }

        /// <summary>
        /// An FenterixBaseException is never used for control flow. <br />
        /// It indicates an unusual situation where some logical precondition did not hold and normal operation could not continue.
        /// </summary>
        public override string Message
        {
            get { return GetMessageFromMedia(MediaSummary); }
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The summary is stored under the key "MediaBaseModel", the key the other media
            // exceptions in this namespace also use.
            info.AddValue("MediaBaseModel", MediaSummary);
        }

        private static string GetMessageFromMedia(IMediaSummary mediaBaseModel)
        {
            // Each part falls back on its own: a null summary gives null for both, and a summary
            // whose OutsourcedFile is null or empty gives its ToString() with null as the source,
            // e.g. "Relocation Media 'X' from 'null' failed."
            return string.Format("Relocation Media '{0}' from '{1}' failed.",
                mediaBaseModel != null ? mediaBaseModel.ToString() : "null",
                mediaBaseModel != null && !String.IsNullOrEmpty(mediaBaseModel.GetOutsourcingInfo().OutsourcedFile)
                    ? mediaBaseModel.GetOutsourcingInfo().OutsourcedFile
                    : "null");
        }
    }
}

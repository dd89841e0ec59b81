using System;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;

namespace VelnoLin.Business.Model.Contracts.Events
{
    /// <summary>
    /// Defines the <see cref="FenterixPresentationEvent"/> to inform about a change at one <see cref="IMediaBaseDescriptorModel"/>.
    /// </summary>
    public class MediaBaseDescriptorChangedEvent : FenterixEvent<MediaBaseDescriptorChangedArgs>
    {
    }
    /// <summary>
    /// Defines the simple <see cref="MediaBaseDescriptorDto"/> containing tracking id and descriptor Dto.
    /// </summary>
    public class MediaBaseDescriptorChangedArgs
    {
        /// <summary>
        /// The <see cref="IMediaBaseDescriptorModel"/>.
        /// </summary>
        public MediaBaseDescriptorDto Dto { get; private set; }
        /// <summary>
        /// The trackingId which caused the change.
        /// </summary>
        public Guid? TrackingId { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public MediaBaseDescriptorChangedArgs(MediaBaseDescriptorDto dto, Guid? trackingId)
        {
            // The Dto is stored as given; it is not copied or validated.
            Dto = dto;
            // Null when the change has no tracking id.
            TrackingId = trackingId;
        }
    }
}

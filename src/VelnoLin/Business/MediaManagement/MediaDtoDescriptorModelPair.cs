using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Datacontainer that contains several contained task results V1
    /// </summary>
    internal class MediaDtoDescriptorModelPair
    {
        /// <summary>
        /// Plain holder pairing a media DTO with its descriptor; both may be null.
        /// </summary>
        public MediaBaseDto MediaDto { get; set; }
        public IMediaBaseDescriptorModel DescriptorModel { get; set; }
    }
}

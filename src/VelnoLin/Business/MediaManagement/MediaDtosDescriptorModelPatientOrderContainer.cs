using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Datacontainer that contains several contained task results V1
    /// </summary>
    internal class MediaDtosDescriptorModelPatientOrderContainer
    {
        /// <summary>
        /// Holder grouping descriptor, media, order and patient results; all fields are freely
        /// settable.
        /// </summary>
        public IMediaBaseDescriptorModel DescriptorModel { get; set; }
        public MediaBaseDto MediaDto { get; set; }
        public OrderDto Order { get; set; }
        public PatientDto Patient { get; set; }
    }
}

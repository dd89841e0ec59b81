using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// Datacontainer that contains several contained task results V1
    /// </summary>
    internal class MediaDtosDescriptorModelPatientContainer
    {
        /// <summary>
        /// Holder grouping media, descriptor and patient results; no field is checked for null.
        /// </summary>
        public MediaBaseDto MediaDto { get; set; }
        public IMediaBaseDescriptorModel DescriptorModel { get; set; }
        public PatientDto Patient { get; set; }

    }
}

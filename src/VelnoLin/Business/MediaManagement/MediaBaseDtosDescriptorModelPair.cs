/*
 * Holds a descriptor model together with one string-keyed group of media DTOs, carried as one
 * value.
 */
namespace VelnoLin.Business.MediaManagement
{
    internal class MediaBaseDtosDescriptorModelPair
    {
        public VelnoLin.Business.Model.Contracts.MediaBaseDescriptor.IMediaBaseDescriptorModel DescriptorModel { get; set; }

        public System.Linq.IGrouping<string, VelnoLin.Data.Dto.MediaBaseDto> MediaBaseDtos { get; set; }
    }
}

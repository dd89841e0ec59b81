/*
 * Links a patient DTO with media-descriptor pairs grouped under a nullable integer key.
 */
namespace VelnoLin.Business.MediaManagement
{
    internal class MediaBaseDtosPatientPair
    {
        public System.Linq.IGrouping<int?, MediaDtoDescriptorModelPair> MediaBaseDtos { get; set; }

        public VelnoLin.Data.Dto.PatientDto Patient { get; set; }
    }
}

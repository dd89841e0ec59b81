/*
 * Carries a PData path string together with at most one impediment as a serializable operation
 * result.
 */
using VelnoLin.Data.Dto.Base;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Operation
{
    [DataContract]
    public class PatientPDataPathOperationResultDto
    {
        [DataMember]
        public string PDataPath { get; set; }

        [DataMember]
        public ImpedimentDto Impediment { get; set; }
    }
}

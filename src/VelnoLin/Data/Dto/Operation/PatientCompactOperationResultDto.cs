/*
 * Pairs a compact patient result with impediments built one per given key, for return through a
 * data contract.
 */
using VelnoLin.Data.Dto.Base;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto.Operation
{
    [DataContract]
    public class PatientCompactOperationResultDto
    {
        public PatientCompactOperationResultDto(PatientCompactDto resultValue, params string[] impedimentKeys)
        {
            ResultValue = resultValue;
            // Select is lazy, so each enumeration builds new ImpedimentDto objects from the held
            // key array, and passing no keys gives an empty sequence.
            Impediments = impedimentKeys.Select(key => new ImpedimentDto(key));
        }

        [DataMember]
        public PatientCompactDto ResultValue { get; set; }

        [DataMember]
        public IEnumerable<ImpedimentDto> Impediments { get; set; }
    }
}

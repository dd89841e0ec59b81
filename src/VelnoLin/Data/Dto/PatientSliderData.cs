/*
 * Holds a group key paired with a count for data-contract serialization, with GroupKey written
 * before GroupCount.
 */
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// Under DataContract only the DataMember properties are serialized; the private backing fields
    /// are not.
    /// </summary>
    [DataContract]
    public class PatientSliderData
    {
        private string groupKey;
        private int groupCount;

        [DataMember(Order = 1)]
        public string GroupKey
        {
            get => groupKey; set => groupKey = value;
        }

        [DataMember(Order = 2)]
        public int GroupCount
        {
            get => groupCount; set => groupCount = value;
        }
    }
}

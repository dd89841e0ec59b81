/*
 * A data-contract DTO for a named hardware set. It holds the set's full device object, its lists
 * of components and quality checks, an optional numeric type and a string identifier. The
 * constructor creates both lists empty, so items can be added straight after construction, while
 * the other fields stay null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class HardwareSetDto : ActiveDtoStandardBase
    {
        private string _name;
        private DeviceDto _device;
        private IList<HardwareComponentDto> _components;
        private IList<QualityCheckDto> _qualityChecks;
        private int? _hardwareSetType;
        private string _hardwareSetUId;

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareSetDto" /> class. 
        /// </summary>
        public HardwareSetDto()
        {
            // Without these two assignments, Components and QualityChecks would start null and
            // callers adding to them would throw.
            Components = new List<HardwareComponentDto>();
            QualityChecks = new List<QualityCheckDto>();
        }

        [DataMember]
        public virtual string Name
        {
            get => _name;
            set => _name = value;
        }

        [DataMember]
        public virtual DeviceDto Device
        {
            get => _device;
            set => _device = value;
        }

        [DataMember]
        public virtual IList<HardwareComponentDto> Components
        {
            get => _components;
            // The setter takes any list, including null, and replaces the one the constructor
            // created.
            set => _components = value;
        }

        [DataMember]
        public virtual IList<QualityCheckDto> QualityChecks
        {
            get => _qualityChecks;
            set => _qualityChecks = value;
        }

        /// <summary>
        /// Nullable, so null means no type has been assigned to the set.
        /// </summary>
        [DataMember]
        public virtual int? HardwareSetType
        {
            get => _hardwareSetType;
            set => _hardwareSetType = value;
        }

        [DataMember]
        public virtual string HardwareSetUId
        {
            get => _hardwareSetUId;
            set => _hardwareSetUId = value;
        }
    }
}

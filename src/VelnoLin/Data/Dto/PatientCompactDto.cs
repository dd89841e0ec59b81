/*
 * Carries a compact patient record as a data object that can be serialized as a data contract, as
 * a message contract or as a [Serializable] type. Each property is a plain get/set over its own
 * private field, with no validation or side effects. Any value assigned, including null or empty
 * strings, is stored as given.
 */
#region


using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;

#endregion

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// [Serializable] works on the private fields, while the data contract serializer works only on
    /// the [DataMember] properties. A renamed field or property can therefore change one format
    /// without the other.
    /// </summary>
    [Serializable]
    [DataContract]
    [MessageContract]
    public class PatientCompactDto : DtoStandardBase
    {
        private string _firstName;
        private string _lastName;
        private string _cardId;
        /// <summary>
        /// Null means no date is known, and it serializes as a nil element rather than a default
        /// date.
        /// </summary>
        private DateTime? _birthDate;
        private DateTime? _latestMediaDate;
        private int? _attendingDoctorId;
        private string _birthPlace;
        private string _insuranceNumber;
        /// <summary>
        /// This date is not nullable, so if it is never set it stays DateTime.MinValue and is
        /// serialized as that value.
        /// </summary>
        private DateTime _entryDate;
        /// <summary>
        /// If this is never set, it holds the Sex member whose underlying value is 0.
        /// </summary>
        private Sex _gender;
        private bool _isCardIdExternal;
        private DateTime? _entityModified;
        private DateTime? _patientModified;

        /// <summary>
        /// These [DataMember] attributes give no Order, so the data contract serializer writes the
        /// members alphabetically, after the base class's members.
        /// </summary>
        [DataMember]
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
            }
        }


        [DataMember]
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
            }
        }

        [DataMember]
        public string CardId
        {
            get => _cardId;
            set
            {
                _cardId = value;
            }
        }


        [DataMember]
        public DateTime? BirthDate
        {
            get => _birthDate;
            set => _birthDate = value;
        }


        [DataMember]
        public DateTime? LatestMediaDate
        {
            get => _latestMediaDate;
            set => _latestMediaDate = value;
        }

        [DataMember]
        public int? AttendingDoctorId
        {
            get => _attendingDoctorId;
            set => _attendingDoctorId = value;
        }

        [DataMember]
        public string BirthPlace
        {
            get => _birthPlace;
            set
            {
                _birthPlace = value;
            }
        }

        [DataMember]
        public string InsuranceNumber
        {
            get => _insuranceNumber;
            set
            {
                _insuranceNumber = value;
            }
        }

        [DataMember]
        public DateTime EntryDate
        {
            get => _entryDate;
            set
            {
                _entryDate = value;
            }
        }

        [DataMember]
        public Sex Gender
        {
            get => _gender;
            set
            {
                _gender = value;
            }
        }

        [DataMember]
        public bool IsCardIdExternal
        {
            get => _isCardIdExternal;
            set
            {
                _isCardIdExternal = value;
            }
        }
        /// <summary>
        /// This timestamp and PatientModified are stored independently, and neither setter updates
        /// the other.
        /// </summary>
        [DataMember]
        public DateTime? EntityModified
        {
            get => _entityModified;
            set => _entityModified = value;
        }
        [DataMember]
        public DateTime? PatientModified
        {
            get => _patientModified;
            set => _patientModified = value;
        }
    }
}

/*
 * Carries one patient's data through a data-contract serializer and gives it value equality.
 * CardId with IsCardIdExternal stores a single card id, marked as coming from an external system
 * or not. ExternalPatientId and InternalCardId are unserialized views over that pair: each reads
 * the id only when the flag matches, and writing a non-empty value sets both the id and the flag.
 * Equals and GetHashCode use the same twelve fields.
 */
using System;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools;
using System.Runtime.Serialization;

namespace VelnoLin.Data.Dto
{
    [DataContract]
    public class PatientDto : DtoStandardBase, IEquatable<PatientDto>
    {
        /// <summary>
        /// The Name given to each DataMember is the key in serialized form, so changing one changes
        /// what stored data and peers expect.
        /// </summary>
        [DataMember(Name = "fn")]
        public virtual string FirstName { get; set; }

        [DataMember(Name = "ln")]
        public virtual string LastName { get; set; }

        [DataMember(Name = "s")]
        public virtual Sex Sex { get; set; }

        [DataMember(Name = "bd")]
        public virtual DateTime? BirthDate { get; set; }

        [DataMember(Name = "bp")]
        public virtual string Birthplace { get; set; }

        [DataMember(Name = "ed")]
        public virtual DateTime EntryDate { get; set; }

        [DataMember(Name = "ldd")]
        public virtual DateTime? LatestMediaDate { get; set; }

        [DataMember(Name = "sin")]
        public virtual string InsuranceNumber { get; set; }

        [DataMember(Name = "pp")]
        public virtual string PicturePath { get; set; }

        [DataMember(Name = "adoc")]
        public virtual int? AttendingDoctorId { get; set; }
        /// <remarks>
        /// Identification number of the patient.
        /// </remarks>
        [DataMember(Name = "ci")]
        public virtual string CardId { get; set; }
        /// <remarks>
        /// Is the patient CardId from the external medical information system.
        /// </remarks>
        [DataMember(Name = "icie")]
        public virtual bool IsCardIdExternal { get; set; }

        /// <remarks>
        /// The card id when it is the external one, as the patient model reads it; setting a value makes the card id
        /// external, an empty value clears only an external card id.
        /// </remarks>
        public virtual string ExternalPatientId
        {
            // An internal card id reads as null here, the same as no id at all.
            get => IsCardIdExternal ? CardId : null;
            set
            {
                // For example, with internal id "B2", setting "A1" replaces it and flags the id
                // external.
                if (!string.IsNullOrEmpty(value))
                {
                    CardId = value;
                    IsCardIdExternal = true;
                }
                else if (IsCardIdExternal)
                {
                    // Null or empty clears only an external id; if the current id is internal, the
                    // else-if fails and the id is left as it is.
                    CardId = null;
                    IsCardIdExternal = false;
                }
            }
        }

        /// <remarks>
        /// The card id when it is the station's own; setting a value makes the card id internal, an empty value clears
        /// only an internal card id.
        /// </remarks>
        public virtual string InternalCardId
        {
            get => IsCardIdExternal ? null : CardId;
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    CardId = value;
                    IsCardIdExternal = false;
                }
                else if (!IsCardIdExternal)
                {
                    // The flag is already false on this path, so only the id needs clearing.
                    CardId = null;
                }
            }
        }


        /// <summary>
        /// Both modification dates are serialized but take no part in Equals or GetHashCode, so
        /// patients that differ only in them compare equal.
        /// </summary>
        [DataMember(Name = "emod")]
        public DateTime? EntityModified { get; set; }

        [DataMember(Name = "pmod")]
        public DateTime? PatientModified { get; set; }

        public bool Equals(PatientDto other)
        {
            // Strings compare by value with ==, and nullable fields are equal when both are null.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return FirstName == other.FirstName &&
                   LastName == other.LastName &&
                   Sex == other.Sex &&
                   BirthDate == other.BirthDate &&
                   Birthplace == other.Birthplace &&
                   EntryDate == other.EntryDate &&
                   LatestMediaDate == other.LatestMediaDate &&
                   InsuranceNumber == other.InsuranceNumber &&
                   PicturePath == other.PicturePath &&
                   AttendingDoctorId == other.AttendingDoctorId &&
                   CardId == other.CardId &&
                   IsCardIdExternal == other.IsCardIdExternal;
        }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check makes an object of a derived type unequal here, though the
            // typed overload above compares fields without it.
            if (obj.GetType() != GetType()) return false;
            return Equals((PatientDto)obj);
        }
        public override int GetHashCode()
        {
            // Overflow in the multiply-and-xor wraps around instead of throwing, even in a checked
            // build.
            unchecked
            {
                // Each step multiplies the running hash by 397 and xors in the next field, with
                // null strings adding 0.
                var hash = (FirstName != null ? FirstName.GetHashCode() : 0);
                hash = (hash * 397) ^ (LastName != null ? LastName.GetHashCode() : 0);
                hash = (hash * 397) ^ (int)Sex;
                hash = (hash * 397) ^ BirthDate.GetHashCode();
                hash = (hash * 397) ^ (Birthplace != null ? Birthplace.GetHashCode() : 0);
                hash = (hash * 397) ^ EntryDate.GetHashCode();
                hash = (hash * 397) ^ LatestMediaDate.GetHashCode();
                hash = (hash * 397) ^ (InsuranceNumber != null ? InsuranceNumber.GetHashCode() : 0);
                hash = (hash * 397) ^ (PicturePath != null ? PicturePath.GetHashCode() : 0);
                hash = (hash * 397) ^ AttendingDoctorId.GetHashCode();
                hash = (hash * 397) ^ (CardId != null ? CardId.GetHashCode() : 0);
                hash = (hash * 397) ^ IsCardIdExternal.GetHashCode();
                return hash;
            }
        }
    }
}

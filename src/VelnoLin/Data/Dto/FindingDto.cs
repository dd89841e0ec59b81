/*
 * Defines a serializable record of a finding for one patient and one responsible doctor: a title,
 * a description, anatomic regions, a creation time, an image file path and an optional associated
 * media id. Each value lives in a private field and is reached only through a virtual property
 * marked as a data member, so the properties, not the fields, make up the serialized contract.
 * ContainsSameDataAs compares two instances on their content fields and leaves the others out.
 */
using System;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// With DataContractAttribute present, DataContractSerializer writes only members carrying
    /// DataMemberAttribute, so a new property is left out of the payload unless it is marked too.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class FindingDto : VelnoLin.Data.Dto.Base.DtoStandardBase
    {
        private int patientIdField;

        private int responsibleDoctorIdField;

        /// <summary>
        /// Nullable so the finding can exist with no media id at all; null and zero are different
        /// values here.
        /// </summary>
        private System.Nullable<int> associatedMediaIdField;

        private string titleField;

        private string descriptionField;

        /// <summary>
        /// Holds default(DateTime) until something assigns it, because nothing in this class sets
        /// it.
        /// </summary>
        private System.DateTime creationTimeStampField;

        private string anatomicRegionsField;

        private string imageFilePathField;

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual int PatientId
        {
            get
            {
                return this.patientIdField;
            }
            set
            {
                this.patientIdField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual int ResponsibleDoctorId
        {
            get
            {
                return this.responsibleDoctorIdField;
            }
            set
            {
                this.responsibleDoctorIdField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.Nullable<int> AssociatedMediaId
        {
            get
            {
                return this.associatedMediaIdField;
            }
            set
            {
                this.associatedMediaIdField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Title
        {
            get
            {
                return this.titleField;
            }
            set
            {
                this.titleField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual System.DateTime CreationTimeStamp
        {
            get
            {
                return this.creationTimeStampField;
            }
            set
            {
                this.creationTimeStampField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string AnatomicRegions
        {
            get
            {
                return this.anatomicRegionsField;
            }
            set
            {
                this.anatomicRegionsField = value;
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual string ImageFilePath
        {
            get
            {
                return this.imageFilePathField;
            }
            set
            {
                this.imageFilePathField = value;
            }
        }
        /// <summary>
        /// Determines whether the data values in a remote FindingDto instance equal the data values in the current FindingDto instance
        /// excluding the ids, the associated media, the creation time stamp and the image file path.
        /// </summary>
        /// <param name="compareDTO">The FindingDto instance to compare with the current FindingDto instance.</param>
        /// <returns>true if the data values in the two FindingDto instances are equal; otherwise, false</returns>
        public bool ContainsSameDataAs(FindingDto compareDTO)
        {
            // compareDTO must not be null, since this first property access would throw a
            // NullReferenceException; the checks return false at the first field that differs.
            if (compareDTO.ResponsibleDoctorId != ResponsibleDoctorId)
                return false;
            if (compareDTO.PatientId != PatientId)
                return false;
            // String != compares by ordinal value and is case-sensitive: Title "Knee" against
            // "knee" returns false, two null titles count as equal, and null against an empty
            // string counts as different.
            if (compareDTO.Title != Title)
                return false;
            if (compareDTO.Description != Description)
                return false;
            if (compareDTO.AnatomicRegions != AnatomicRegions)
                return false;

            // Reached only when the doctor id, the patient id, Title, Description and
            // AnatomicRegions all match.
            return true;
        }
    }
}

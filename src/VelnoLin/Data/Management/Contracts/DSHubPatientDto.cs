/*
 * A serializable patient record of settable properties with an empty constructor, so each field is
 * assigned after creation.
 */
using System;

namespace VelnoLin.Data.Management.Contracts
{
    [Serializable]
    public class DSHubPatientDto
    {
        public string CardId { get; set; }
        /// <summary>
        /// Nullable like DateOfBirth, so a patient may lack a dentist; Gender and Guid always hold
        /// a value.
        /// </summary>
        public Guid? DentistId { get; set; }
        public string ExternalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DSHubGender Gender { get; set; }
        public Guid Guid { get; set; }
        public DateTime? DateOfBirth { get; set; }

        public DSHubPatientDto()
        {
        }
    }
}

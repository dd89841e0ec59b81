/*
 * Flat record of a patient's personal and insurance data; birth date and attending doctor are
 * nullable, and the doctor is referenced by GUID rather than embedded.
 */
using System;
using VelnoLin.Tools;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.Contracts
{
    public class PatientImExport
    {
        public Guid Guid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Sex Sex { get; set; }

        public string Birthplace { get; set; }

        public DateTime? BirthDate { get; set; }

        public string InternalCardId { get; set; }

        public string InsuranceNumber { get; set; }

        public Guid? AttendingDoctor { get; set; }

        public string PatientImage { get; set; }
    }
}

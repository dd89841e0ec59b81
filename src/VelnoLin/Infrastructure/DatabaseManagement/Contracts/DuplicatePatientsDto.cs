/*
 * Data shapes for a list of duplicate patients. DuplicatePatientsTotalAmount is set separately and
 * is not counted from DuplicatePatients.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public class DuplicatePatientDto
    {
        public Guid Guid { get; set; }

        public int PatientId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get;set; }

        public DateTime? BirthDate { get;set; }

        public string CardId { get;set; }

        public bool IsCardIdExternal { get; set; }
    }

    public class DuplicatePatientsDto
    {
        public IEnumerable<DuplicatePatientDto> DuplicatePatients { get; set; }
        public int DuplicatePatientsTotalAmount { get; set; }
    }
}

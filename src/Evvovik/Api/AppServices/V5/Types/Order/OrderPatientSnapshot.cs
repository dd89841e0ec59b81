/*
 * Carries a reduced patient record used by OrderUpdateInfo: id, names, sex, birth date and
 * pregnancy data, a subset of OrderPatientInfo's fields.
 */
using System;
using Evvovik.Api.AppServices.V5.Types.Patient;

namespace Evvovik.Api.AppServices.V5.Types.Order
{
    public class OrderPatientSnapshot
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Evvovik.Api.AppServices.V5.Types.Patient.Sex Sex { get; set; }

        public DateTime? BirthDate { get; set; }

        public bool IsPatientPregnant { get; set; }

        public int WeekOfPregnancy { get; set; }
    }
}

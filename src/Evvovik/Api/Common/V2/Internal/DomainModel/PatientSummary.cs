/*
 * Copies a patient model into an immutable summary that serves both as an order's patient and as a
 * standalone patient summary.
 */
using System;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal class PatientSummary : IPatientForOrderSummary, IPatientSummary
    {
        public PatientSummary(IPatientModel that, bool? isPatientPregnant = null)
        {
            Guid = that.Guid;
            FirstName = that.FirstName;
            LastName = that.LastName;
            // Throws for a sex value outside Unknown, Male and Female.
            Sex = that.Sex.ToApi();
            BirthDate = that.BirthDate;
            // An unknown pregnancy state (null) is reported as false, so only an explicit true
            // yields true.
            IsPatientPregnant = isPatientPregnant.HasValue && isPatientPregnant.Value;
            CardId = that.CardId;
        }

        public Guid Guid { get; private set; }

        public string FirstName { get; private set; }

        public string LastName { get; private set; }

        public string CardId { get; private set; }

        public Sex Sex { get; private set; }

        public DateTime? BirthDate { get; private set; }

        public bool IsPatientPregnant { get; private set; }
    }
}

/*
 * Bundles several patient changes, each a Guid with lazily loaded old and new models.
 */
using System;

namespace VelnoLin.Business.PatientManagement.Contracts.Events
{
    public class PatientBulkChangeEventArgs
    {
        public (Guid PatientGuid, Lazy<IPatientModel> OldModel, Lazy<IPatientModel> NewModel)[] Changes { get; }

        public PatientBulkChangeEventArgs((Guid PatientGuid, Lazy<IPatientModel> OldModel, Lazy<IPatientModel> NewModel)[] changes)
        {
            // A null argument becomes an empty array, so Changes is never null.
            Changes = changes ?? new (Guid PatientGuid, Lazy<IPatientModel> OldModel, Lazy<IPatientModel> NewModel)[0];
        }
    }
}

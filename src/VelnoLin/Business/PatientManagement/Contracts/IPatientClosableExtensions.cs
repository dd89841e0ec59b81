/*
 * Blocks closing the patient for as long as a returned handle lives, by attaching a stakeholder
 * whose only objection is a rejection carrying the given reason.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public static class IPatientClosableExtensions
    {
        public static IDisposable EnterPatientCloseProtection(this IPatientClosable patientClosable, string localizedReason)
        {
            var closeProhibitionHandle = new ClosableHandle(null, null, () => GetObjectionReason(localizedReason));
            patientClosable.AttachPatientClosingStakeholder(closeProhibitionHandle);
            // Disposing the handle detaches the same stakeholder instance that was attached.
            return new DisposableHandle(() => patientClosable.DetachPatientClosingStakeholder(closeProhibitionHandle));
        }

        private static IEnumerable<QueryObjection> GetObjectionReason(string localizedReason)
        {
            yield return new QueryRejection(localizedReason);
        }
    }
}

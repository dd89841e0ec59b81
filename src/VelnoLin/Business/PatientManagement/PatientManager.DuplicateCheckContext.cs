/*
 * Checks whether a patient's card id or identifying details already belong to another patient
 * record. The fields must be set before either method runs. Each method builds an AND-combined
 * query list and asks the manager for a matching patient count. When the patient's own Guid is
 * set, that record is excluded, so an existing patient is never matched against itself.
 */
namespace VelnoLin.Business.PatientManagement
{
    using Fundamentals.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Model.Contracts;
    using PatientManagement.Contracts;
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Tools.Extensions.Query;
    using Tools.Extensions.Query.Contracts;
    using UserManagement.Contracts;

    /// <inheritdoc />
    public sealed partial class PatientManager : IPatientManager
    {
        private sealed partial class DuplicateCheckContext
        {
            internal PatientManager Manager;
            internal System.Threading.CancellationToken cancellationToken;
            internal Guid patientGuid;
            internal string cardId;
            internal string firstName;
            internal string lastName;
            internal DateTime? birthDate;

            /// <summary>
            /// Returns true when no other patient has this card id. An empty Guid adds no
            /// exclusion, so every patient is compared.
            /// </summary>
            internal async Task<bool> IsCardIdFreeAsync()
            {
                var queries = new AndQueryList();

                queries.AddQueryEntry("CardId", cardId, QueryOperator.Eq);

                if (patientGuid != Guid.Empty)
                {
                    queries.AddQueryEntry("Guid", patientGuid, QueryOperator.NotEq);
                }

                return await Manager.GetPatientCountAsync(queries, cancellationToken).ConfigureAwait(false) == 0;
            }

            internal async Task<bool> DoesPatientExistAsync()
            {
                var queries = new AndQueryList();

                // Blank names, a blank card id or a missing birth date add no criterion. Supplying
                // fewer values therefore matches more broadly: with only lastName set, any patient
                // with that last name counts.
                if (string.IsNullOrWhiteSpace(firstName) == false)
                {
                    queries.AddQueryEntry("FirstName", firstName, QueryOperator.Eq);
                }

                if (string.IsNullOrWhiteSpace(lastName) == false)
                {
                    queries.AddQueryEntry("LastName", lastName, QueryOperator.Eq);
                }

                if (string.IsNullOrWhiteSpace(cardId) == false)
                {
                    queries.AddQueryEntry("CardId", cardId, QueryOperator.Eq);
                }

                if (birthDate.HasValue)
                {
                    queries.AddQueryEntry("BirthDate", birthDate.Value, QueryOperator.Eq);
                }

                if (patientGuid != Guid.Empty)
                {
                    queries.AddQueryEntry("Guid", patientGuid, QueryOperator.NotEq);
                }

                // True when at least one other patient matches every added criterion.
                return await Manager.GetPatientCountAsync(queries, cancellationToken).ConfigureAwait(false) > 0;
            }
        }
    }
}

/*
 * Checks a patient edit model before it is created or updated and returns the impediments found,
 * which is empty when the edit may go ahead. It reads each field asynchronously, trims the names
 * and card id, and then runs the field checks. Only if all of those pass does it run uniqueness
 * checks through a DuplicateCheckContext, which carries the values and the cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Business.PatientManagement
{
    public sealed partial class PatientManager : IPatientManager
    {
        public async Task<ImpedimentSet> CanCreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
        {
            // The context holds the trimmed values so that the uniqueness queries further down can
            // use them.
            var context = new DuplicateCheckContext();
            context.Manager = this;
            context.cancellationToken = cancellationToken;
            var impediments = new ImpedimentSet();
            context.patientGuid = editModel.Guid;
            // The null-conditional Trim leaves an absent value as null instead of throwing.
            context.cardId = (await editModel.CardId.GetAsync(context.cancellationToken)
                .ConfigureAwait(false))?.Trim();
            context.firstName = (await editModel.FirstName.GetAsync(context.cancellationToken)
                .ConfigureAwait(false))?.Trim();
            context.lastName = (await editModel.LastName.GetAsync(context.cancellationToken)
                .ConfigureAwait(false))?.Trim();
            context.birthDate = await editModel.BirthDate.GetAsync(context.cancellationToken)
                .ConfigureAwait(false);
            bool isCardIdExternal = await editModel.IsCardIdExternal.GetAsync(context.cancellationToken)
                .ConfigureAwait(false);

            // card id check & normalization
            if (context.cardId == string.Empty)
                context.cardId = null;
            // Length is measured after trimming, so a 33-character name is rejected but padding
            // spaces do not count.
            if(string.IsNullOrWhiteSpace(context.firstName))
                impediments.Add(BasicPatientManagementImpediments.FirstNameMissing);
            else if(context.firstName.Length > 32)
                impediments.Add(BasicPatientManagementImpediments.FirstNameTooLong);
            if(string.IsNullOrWhiteSpace(context.lastName))
                impediments.Add(BasicPatientManagementImpediments.LastNameMissing);
            else if(context.lastName.Length > 32)
                impediments.Add(BasicPatientManagementImpediments.LastNameTooLong);
            // A card id or a birth date must be present: with neither, CardIdOrBirthDateRequired
            // is added.
            if(string.IsNullOrWhiteSpace(context.cardId))
            {
                if (!context.birthDate.HasValue)
                    impediments.Add(BasicPatientManagementImpediments.CardIdOrBirthDateRequired);
            }
            if(context.birthDate.HasValue)
            {
                // The check compares against local DateTime.Now, so a birth date later than now is
                // rejected.
                if(context.birthDate < MIN_BIRTH_DATE || context.birthDate > DateTime.Now)
                    impediments.Add(BasicPatientManagementImpediments.InvalidBirthDate);
            }
            // External card ids skip this format check.
            if (!isCardIdExternal && !HasBadWhitespace(context.cardId))
                impediments.Add(BasicPatientManagementImpediments.InvalidCardId);
            // The uniqueness queries run only on input that passed every field check.
            if (impediments.IsEmpty())
            {
                // uniqueness check
                bool hasCardId = !string.IsNullOrWhiteSpace(context.cardId);
                // A card id clash takes precedence, so the duplicate-patient query runs only when
                // there is no card id or the card id is free.
                if (hasCardId && !await context.IsCardIdFreeAsync().ConfigureAwait(false))
                    impediments.Add(BasicPatientManagementImpediments.PatientCardIdNotUnique);
                else if (await context.DoesPatientExistAsync().ConfigureAwait(false))
                    impediments.Add(BasicPatientManagementImpediments.PatientDuplicated);
            }
            return impediments;
        }
    }
}

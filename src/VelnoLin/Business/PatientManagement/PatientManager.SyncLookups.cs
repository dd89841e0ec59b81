/*
 * Synchronous patient lookups for the patient manager, most of them wrapping an async counterpart
 * through RunSynchronously and returning its result unchanged. Two matchers turn a PatientInfo
 * into a query list. The rescue matcher requires both names plus birth date or card id, then
 * narrows the hits to a single patient. CreateQuery uses the card id alone when one is given and
 * otherwise whichever name and birth date fields are filled. Media counts run on the thread pool
 * and give zero for any model that is not a PatientModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Data.Dto;
using VelnoLin.Business.PatientManagement.Internal;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Extensions.Patient;


namespace VelnoLin.Business.PatientManagement
{
    public sealed partial class PatientManager : IPatientManager
    {
        public void UndeletePatientLegacy(IPatientLegacyModel patientLegacyModel)
        {
            // A legacy model that is not marked deleted is returned early, so UndeletePatient is
            // never called for it.
            if (!patientLegacyModel.IsDeleted)
                return;

            // The legacy model must also implement IDtoAccess<PatientCompactDto>, otherwise this
            // cast throws InvalidCastException.
            var dto = ((IDtoAccess<PatientCompactDto>)patientLegacyModel).Dto;

            UndeletePatient(_patientModelFactory.GetModel(dto.Clone()));

            // The legacy flag is cleared only after UndeletePatient returns, so if that call
            // throws the legacy model still reports itself deleted.
            patientLegacyModel.IsDeleted = false;
        }

        public IPatientModel TryFindPatientForDDRescue(PatientInfo patientInfo, out bool isAmbiguous)
        {
            isAmbiguous = false;
            // Last and first name are always required together, even when empty or null, unlike
            // CreateQuery, which skips blank names.
            var query = new AndQueryList();
            query.AddQueryEntry("LastName", patientInfo.LastName);
            query.AddQueryEntry("FirstName", patientInfo.FirstName);

            var birthDateDb = patientInfo.BirthDate;
            var hasBirthDate = birthDateDb.HasValue;
            var cardIdDB = !string.IsNullOrEmpty(patientInfo.CardId);

            // Either a matching birth date or a matching card id is enough, and only the fields
            // present in patientInfo are added.
            var subQuery = new OrQueryList();
            if (hasBirthDate)
                subQuery.AddQueryEntry("BirthDate", patientInfo.BirthDate);
            if (cardIdDB)
                subQuery.AddQueryEntry("CardId", patientInfo.CardId);
            query.AddSubQueryList(subQuery);

            var patientDb = RunSynchronously(() => GetCompactPatientsAsync(query)).ToArray();

            if (patientDb.Any() == false)
                return null;

            // Birth date narrowing wins over card id. For example, if three rows match the names
            // and exactly one has the given birth date, that row is returned even if the card id
            // would pick a different one.
            if (hasBirthDate)
            {
                var birthDb = patientDb.Where(x => x.BirthDate == patientInfo.BirthDate).ToArray();
                if (birthDb.Length == 1)
                    return _patientModelFactory.GetModel(birthDb.First());
            }

            if (cardIdDB)
            {
                var cardDb = patientDb.Where(x => x.CardId == patientInfo.CardId).ToArray();
                if (cardDb.Length == 1)
                    return _patientModelFactory.GetModel(cardDb.First());
            }

            // Reached only when neither narrowing left exactly one row, so several hits mean
            // ambiguity and null is returned, while a single hit is still returned.
            isAmbiguous = patientDb.Length > 1;

            return patientDb.Length == 1 ?
                _patientModelFactory.GetModel(patientDb.First()) :
                null;
        }

        public IPatientLegacyModel TryFindExistingPatientLegacy(PatientInfo patientInfo, out bool isAmbiguous)
        {
            return TryFindExistingPatientLegacy(patientInfo, enforceMatchingCardId: false, out isAmbiguous);
        }

        public IPatientLegacyModel TryFindExistingPatientLegacy(PatientInfo patientInfo, bool enforceMatchingCardId, out bool isAmbiguous)
        {
            var query = CreateQuery(patientInfo, enforceMatchingCardId);

            var patientDb = RunSynchronously(() => GetCompactPatientsAsync(query)).ToArray();
            // Ambiguity is only reported; the first row is still returned even when several
            // matched.
            isAmbiguous = patientDb.Length > 1;

            if (patientDb.FirstOrDefault() is PatientCompactDto dto)
            {
                return _patientLegacyModelFactory.GetModel(dto);
            }

            return null;
        }

        public IPatientModel TryGetPatient(Guid patientGuid, bool allowDeleted)
        {
            return RunSynchronously(() => TryGetPatientAsync(patientGuid, allowDeleted));
        }

        public IPatientModel TryGetPatient(int patientKey, bool allowDeleted)
        {
            return RunSynchronously(() => TryGetPatientAsync(patientKey, allowDeleted));
        }

        public IEnumerable<IPatientModel> GetAllPatients(bool? deletedFlag)
        {
            return RunSynchronously(() => GetAllPatientsAsync(deletedFlag));
        }

        public IEnumerable<Guid> GetAllPatientGuids(bool? deletedFlag)
        {
            return RunSynchronously(() => GetAllPatientGuidsAsync(deletedFlag));
        }

        public IPatientModel TryGetPatientByCardId(string cardId, bool allowDeleted)
        {
            return RunSynchronously(() => TryGetPatientByCardIdAsync(cardId, allowDeleted));
        }

        public IEnumerable<IPatientModel> GetPatients(PatientInfo patientInfo, bool enforceMatchingCardId)
        {
            return RunSynchronously(() => GetPatientsAsync(patientInfo, enforceMatchingCardId));
        }

        public IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo)
        {
            return RunSynchronously(() => GetPatientsAsync(patientImportInfo));
        }

        public IEnumerable<IPatientModel> GetPatients(QueryList query)
        {
            return RunSynchronously(() => GetPatientsAsync(query));
        }

        public int GetPatientCount(QueryList query)
        {
            return RunSynchronously(() => GetPatientCountAsync(query));
        }

        public Task<int> GetPatientMediaCountAsync(IPatientModel patientModel, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            // The cancellation token only keeps the task from starting and does not stop a count
            // that is already running.
            return Task.Run(() => patientModel is PatientModel model ? model.GetMediaCount(includeDeleted) : 0, cancellationToken);
        }

        public Task<int> GetPatientDisplayableMediaCountAsync(IPatientModel patientModel, bool includeDeleted, CancellationToken cancellationToken = default)
        {
            return Task.Run(() => patientModel is PatientModel model ? model.GetDisplayableMediaCount(includeDeleted) : 0, cancellationToken);
        }

        private QueryList CreateQuery(PatientInfo patientInfo, bool enforceMatchingCardId)
        {
            var query = new AndQueryList();

            // A non-empty card id decides the match on its own, so names, birth date and
            // enforceMatchingCardId are all ignored.
            if (!string.IsNullOrEmpty(patientInfo.CardId))
            {
                query.AddQueryEntry("CardId", patientInfo.CardId, QueryOperator.Eq);
                return query;
            }

            if (!string.IsNullOrWhiteSpace(patientInfo.LastName))
                query.AddQueryEntry("LastName", patientInfo.LastName, QueryOperator.Eq);

            if (!string.IsNullOrWhiteSpace(patientInfo.FirstName))
                query.AddQueryEntry("FirstName", patientInfo.FirstName, QueryOperator.Eq);

            if (patientInfo.BirthDate.HasValue)
                query.AddQueryEntry("BirthDate", patientInfo.BirthDate.Value, QueryOperator.Eq);

            // Reached only without an input card id, this limits matches to records whose stored
            // card id is null or empty, so a name and birth date match never returns a patient
            // that already has a card.
            if (enforceMatchingCardId)
            {
                var cardIdQuery = new OrQueryList();
                cardIdQuery.AddQueryEntry("CardId", null, QueryOperator.Eq);
                cardIdQuery.AddQueryEntry("CardId", string.Empty, QueryOperator.Eq);
                query.AddSubQueryList(cardIdQuery);
            }

            return query;
        }
    }
}

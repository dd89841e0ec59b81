/*
 * Central contract for finding, reading, creating, updating, deleting and restoring patients, plus
 * their images and media counts. Most operations come as a blocking method and an Async twin
 * taking the same inputs and an optional cancellation token. Edit models come from GetEditModel or
 * the GetOrCreateFrom methods, can be checked with CanCreateOrUpdate and are then stored with
 * CreateOrUpdate. Legacy-model members form a separate set alongside the IPatientModel ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Extensions.Query;

namespace VelnoLin.Business.PatientManagement.Contracts
{
    public interface IPatientManager
    {
        /// <summary>
        /// The patient that is registered (opened) at this station, or null; it follows the registration manager's
        /// <see cref="Events.PatientRegistrationChangedEvent"/>.
        /// </summary>
        IPatientModel CurrentPatientModel { get; }

        IEnumerable<IPatientLegacyModel> GetPatientsLegacy(int from, int count, QueryList query);

        void SavePatientLegacy(IPatientLegacyModel patientLegacyModel);

        void UndeletePatientLegacy(IPatientLegacyModel patientLegacyModel);

        /// <summary>
        /// The second overload adds an enforceMatchingCardId switch; both report an isAmbiguous
        /// flag as out parameter.
        /// </summary>
        IPatientLegacyModel TryFindExistingPatientLegacy(PatientInfo patientInfo, out bool isAmbiguous);
        IPatientLegacyModel TryFindExistingPatientLegacy(PatientInfo patientInfo, bool enforceMatchingCardId, out bool isAmbiguous);

        IPatientModel TryFindPatientForDDRescue(PatientInfo patientInfo, out bool isAmbiguous);

        IPatientEditModel GetEditModel(IPatientModel patient);

        IPatientEditModel GetOrCreateFromImportInfo(PatientImportInfo patientImportInfo);

        IPatientEditModel GetOrCreateFromPatientInfo(PatientInfo patientInfo);

        IPatientModel CreateOrUpdate(IPatientEditModel editModel);

        Task<IPatientModel> CreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken = default);

        /// <summary>
        /// Delete and undelete each return an IPatientModel, and CanDelete or CanUndelete can be
        /// asked first.
        /// </summary>
        IPatientModel UndeletePatient(IPatientModel patient);

        Task<IPatientModel> UndeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken = default);

        IPatientModel DeletePatient(IPatientModel patient);

        Task<IPatientModel> DeletePatientAsync(IPatientModel patient, CancellationToken cancellationToken = default);

        /// <summary>
        /// The Can methods return a bool plus an ImpedimentSet through an out parameter.
        /// </summary>
        bool CanDelete(IPatientModel patient, out ImpedimentSet impediments);

        bool CanUndelete(IPatientModel patient, out ImpedimentSet impediments);

        bool CanCreateOrUpdate(IPatientEditModel editModel, out ImpedimentSet impediments);
        /// <summary>
        /// The async check returns only the ImpedimentSet, so callers inspect the set itself
        /// instead of a bool.
        /// </summary>
        Task<ImpedimentSet> CanCreateOrUpdateAsync(IPatientEditModel editModel, CancellationToken cancellationToken = default);

        /// <summary>
        /// Image access is keyed by patient Guid and uses MemoryStream in both directions.
        /// </summary>
        MemoryStream TryGetPatientImage(Guid patientGuid);
        Task<MemoryStream> TryGetPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default);

        void SavePatientImage(Guid patientGuid, MemoryStream patientImage);
        Task SavePatientImageAsync(Guid patientGuid, MemoryStream patientImage, CancellationToken cancellationToken = default);

        /// <summary>
        /// Lookups exist by Guid, by integer key and by card id, each with an allowDeleted switch.
        /// </summary>
        IPatientModel TryGetPatient(Guid patientGuid, bool allowDeleted);
        Task<IPatientModel> TryGetPatientAsync(Guid patientGuid, bool allowDeleted, CancellationToken cancellationToken = default);

        IPatientModel TryGetPatient(int patientKey, bool allowDeleted);
        Task<IPatientModel> TryGetPatientAsync(int patientKey, bool allowDeleted, CancellationToken cancellationToken = default);

        IPatientModel TryGetPatientByCardId(string cardId, bool allowDeleted);
        Task<IPatientModel> TryGetPatientByCardIdAsync(string cardId, bool allowDeleted, CancellationToken cancellationToken = default);

        /// <summary>
        /// deletedFlag is a three-state bool? filter; the Guid variants return only identifiers
        /// rather than full models.
        /// </summary>
        IEnumerable<IPatientModel> GetAllPatients(bool? deletedFlag);
        IEnumerable<Guid> GetAllPatientGuids(bool? deletedFlag);
        Task<IEnumerable<IPatientModel>> GetAllPatientsAsync(bool? deletedFlag, CancellationToken cancellationToken = default);
        Task<IEnumerable<Guid>> GetAllPatientGuidsAsync(bool? deletedFlag, CancellationToken cancellationToken = default);

        /// <summary>
        /// enforceMatchingCardId defaults to false in both forms.
        /// </summary>
        IEnumerable<IPatientModel> GetPatients(PatientInfo patientInfo, bool enforceMatchingCardId = false);
        Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientInfo patientInfo, bool enforceMatchingCardId = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Overload taking import data instead of PatientInfo.
        /// </summary>
        IEnumerable<IPatientModel> GetPatients(PatientImportInfo patientImportInfo);
        Task<IEnumerable<IPatientModel>> GetPatientsAsync(PatientImportInfo patientImportInfo, CancellationToken cancellationToken = default);

        IEnumerable<IPatientModel> GetPatients(QueryList query);
        Task<IEnumerable<IPatientModel>> GetPatientsAsync(QueryList query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Counts with the same QueryList type used by GetPatients.
        /// </summary>
        int GetPatientCount(QueryList query);
        Task<int> GetPatientCountAsync(QueryList query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Media counts take the patient model and an includeDeleted switch; the displayable
        /// variant is a separate count.
        /// </summary>
        int GetPatientMediaCount(IPatientModel patientModel, bool includeDeleted);
        Task<int> GetPatientMediaCountAsync(IPatientModel patientModel, bool includeDeleted, CancellationToken cancellationToken = default);

        int GetPatientDisplayableMediaCount(IPatientModel patientModel, bool includeDeleted);
        Task<int> GetPatientDisplayableMediaCountAsync(IPatientModel patientModel, bool includeDeleted, CancellationToken cancellationToken = default);

        /// <summary>
        /// Reads the registered patient again from storage and announces it as updated.
        /// </summary>
        void RefreshHack_OnlyCallThisIfYouKnowWhatYouAreDoing();
    }
}

using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Operation;
using VelnoLin.Data.Services.Contracts;

namespace VelnoLin.Data.PatientManagement.Contracts;

/// <summary>
/// Patient management operations that involve saving/deleting data in partial data
/// </summary>
/// <remarks>
/// Target service interface for refactoring legacy interface IIsdsService.
///
/// The new service interface should be implemented in its own class, providing the business logic that is currently implemented in the viewmodels
/// with the legacy IIsdsService and the Online PatientManagement object.
///
/// The interface is derived from the operations performed by the viewmodels PatientManagementViewModel and PatientManagementViewModel_AvailableOnline.
/// The operation wrappers were introduced for the patient image load/save, as part of the transition to using the new service interfaces.
/// Once the transition is completed, it should be removed, and its consumers should use the new operations directly. The phase models, specifically
/// the implementations for PatientDeleted, PatientRestored, PatientDeletedPermanently should use the new services database interface directly,
/// or, better, interface implementations that provide the required data directly, without transitioning through business logic.
///
/// Important note: although the phase model do contain their own business logic, their execution depends hugely on the outcome from the ViewModel,
/// requiring major refactorings for them to be insulated from this dependency. The viewmodel, in its turn, contains much of the repo logic of the
/// original legacy database infrastructure (read ContentDataMgr and its methods), requiring refactorings to create separate service classes/interfaces
/// to cover the repo operations from the viewmodel.
/// Ideally, the ContentDataMgr class and its methods, the LegacyPatientDataService implementation and the LegacyDBFacade should be hotspot-mapped, and their
/// refactoring should begin from the repository methods and continue up the layers, with the object dependencies and injections, repository dependencies
/// and injections; then the services, service dependencies and injections; the viewmodels and LegacyDBFacade; and, finally, the phase models and BasicPatientManagement.
/// Before beginning the refactoring, delegates (e.g. Func<>s and alike), lambdas, limit or remove external functionality (e.g. calls to the medilink portal), 
/// decopule execution dependencies and event execution chains, introduce interfaces, and introduce methods required for a new functionality for simulating
/// legacy functionality on decoupled implementations, like introducing patient lookups by partial ids, subgroup diagnosis data, etc.) 
/// </remarks>
public interface IPatientStorageService
{
    /// <summary>
    /// Returns an object containing info about images in a location indicated through the returned GenericOperationResultDTO.Content:
    /// The storage location may be either the patient images folder patched with synchronized zipfile content, or
    /// a combination of patient images folder and some other storage value defined as a Build Constant (e.g. IIsdsService.MIRRORED_PDATA_ROOT_PATH)
    /// </summary>
    Task<PatientPDataPathOperationResultDto> GetPDataPathAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a PatientImagePathInfoDto for a patient, containing location of given images, a flag indicating if images exist,
    /// and where the images are read from.
    /// Emphasis on TryGet pattern: the method reports an error only if something critical occurs, never if the images are missing or if something else
    /// non-critical happens (the Counters in the returned PatientImagePathInfoDto reports critical and non-critical errors).
    /// </summary>
    Task<PatientImagePathInfoDto> TryGetPatientImagePathAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Looks up any image stored for the patient, in a specific folder defined by the configuration, 
    /// and converts the image to Stream.
    /// Emphasis on TryGet pattern: the method reports an error only if something critical occurs, never if the image is missing.
    /// </summary>
    Task<Stream> TryLoadPatientImageAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Saves any patient pProfile image from the given Stream into a specific folder defined by the configuration.
    /// </summary>
    /// <returns>Returns nothing upon successful completion, or throws an exception upon failure.</returns>
    Task SavePatientImageAsync(Guid patientGuid, Stream patientImage, CancellationToken cancellationToken = default);

    /// <summary>
    /// Performs cascaded soft deletion of a single patient with the given GUID. This includes:
    /// 1. Marks the patient as deleted in the patient table.
    /// 2. Recursively marks related patient tags as deleted.
    /// 3. Recursively marks related exams as deleted.
    /// 
    /// Parameters:
    /// - patientGuid: The unique identifier of the patient to be soft-deleted.
    /// - cancellationToken: Optional cancellation token to interrupt the operation.
    ///
    /// Returns a result DTO containing a possible error message or a reduced representation of the updated patient entity. 
    /// I.e. the entities affected by the operation are updated in the database, and their updated dtos are reported in the result.
    /// The raw content of the patient is returned in an intermediary transfer object, not in the legacy PatientDTO.
    ///
    /// This is the legacy: SqlRepository.RemovePatient(int patientKey)
    /// </summary>
    Task<PatientCompactOperationResultDto> SoftDeletePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Performs cascaded soft undeletion of a single patient with the given GUID. This includes:
    /// 1. Marks the patient as undeleted in the patient table.
    /// 2. Recursively marks related patient tags as undeleted.
    /// 3. Recursively marks related exams as undeleted.
    /// 
    /// Parameters:
    /// - patientGuid: The unique identifier of the patient to be soft-undeleted.
    /// - cancellationToken: Optional cancellation token to interrupt the operation.
    ///
    /// Returns a result DTO containing a possible error message or a reduced representation of the updated patient entity.
    /// I.e. the entities affected by the operation are updated in the database, and their updated dtos are reported in the result.
    /// The raw content of the patient is returned in an intermediary transfer object, not in the legacy PatientDTO.
    ///
    /// This is the legacy: SqlRepository.RestorePatient(int patientKey)
    /// </summary>
    Task<PatientCompactOperationResultDto> SoftRestorePatientCascadeAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Performs an upsert operation to save a patient, or to update a patient if already exists. Also handles data encryption.
    ///
    /// Parameters:
    /// - patientDto: Includes data required to save/update the patient
    /// 
    /// Returns a result DTO containing a possible error message or a reduced representation of the updated patient entity.
    /// I.e. the entities affected by the operation are updated in the database, and their updated dtos are reported in the result.
    ///
    /// This is the legacy: MRPAdmin SqlRepository.SavePatient(PatientDTO dto)
    /// Note: this is basically the SaveAll operation from the legacy service, which holds less functionality than the legacy variant.
    /// </summary>
    Task<PatientCompactOperationResultDto> SavePatientAsync(PatientCompactDto patientDto, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes all related data of a given patient from all tables, and all images from patient pdata,
    /// based on the patient GUID.
    /// 
    /// This is the consolidated result from the following table deletion operations:
    /// SqlRepository.RemoveEverything(int patientKey), SqlRepository.RemoveAllImages(int patientKey),
    /// SqlRepository.RemovePatientTags(int patientKey), SqlRepository.RemovePriora(int patientKey),
    /// SqlRepository.RemovePatientProperties(int patientKey)
    ///
    /// This also deletes all exams and patient tag records.
    /// </summary>
    /// <returns>Returns nothing upon successful completion, or throws an exception upon failure.</returns>
    Task DeletePatientPermanentlyAsync(int patientId, CancellationToken cancellationToken = default);
}

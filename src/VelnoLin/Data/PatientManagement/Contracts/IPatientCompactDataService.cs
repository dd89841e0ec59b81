using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Data.PatientManagement.Contracts;

/// <summary>
/// Provides mechanisms required for operations on patients, preferably using reduced DTOs
///
/// Part of PatientManagement local service.
/// </summary>
/// <remarks>
///  This is the target service interface for refactoring as part of the effort to modernize the patient management.
///  Online patient management client still operates on legacy repos & services. Can be huge refactoring effort for just a couple of services,
///  one service at a time, testing the results vs the legacy service/repo usage, and removing legacy implementation, 
///  requiring adding more tests online to reflect the same actions are executed against the new services.
///
///  Each of the resulting service interfaces should be implemented in its own classes, providing the business logic that is currently implemented in
///  the viewmodels with the legacy patient repositories/mappers/services.
///  (any additional data services required as part of the business logic could be injected here.)
///  The new service interfaces will be mocked with legacy results.
///  
///  One advantage of this approach is that the service implementations can provide intermediary data transfer objects that holds not just the data,
///  but also audit data and access history, without overloading the current PatientDto handling. 
/// </remarks>
public interface IPatientCompactDataService
{
    /// <summary>
    /// Tries to return a reduced dto of a patient. Returns null if no such patient exists (concurrency)
    ///
    /// Used by: PatientSelectorViewModelAvailableOnline
    ///          Compact Patient Overview
    ///          VirtualProxyItemViewModel
    /// </summary>
    Task<PatientCompactDto> TryGetPatientAsync(int patientKey, CancellationToken cancellationToken = default);

    /// <summary>
    /// Tries to return a reduced dto of a patient. Returns null if no such patient exists (concurrency)
    ///
    /// Used by: PatientManagementViewModelAvailableOnline
    /// </summary>
    Task<PatientCompactDto> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a dictionary containing first letters of each patient and their number for each letter as KeyValuePair
    ///
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// </summary>
    /// <param name="query"></param>
    /// <param name="letterGroupColumn">0 - CardID; 1 - LastName; 2 - YearOfBirth; 3 - RadLoginName; 4 - ExamTypeName; 5 - StationName; 6 - LastExamTypeName; 7 - OwnerLastName; 8. LastExamTypeDate</param>
    /// <param name="orderByDescending">If true, the result is returned sorted descending</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<IEnumerable<PatientSliderData>> GetSliderDataAsync(IQueryList query, string letterGroupColumn, bool orderByDescending,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Wraps the GetCount method of the QueryList.
    ///
    /// Used by: Patient Data Grid Control
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// </summary>
    Task<int> GetPatientCountAsync(IQueryList query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Wraps the GetQueryResultOrderedAndLimited method of QueryList
    ///
    /// Used by: Patient Data Grid Control
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// </summary>
    /// <param name="fromIndex"></param>
    /// <param name="count">Count of patients to be returned</param>
    /// <param name="query"></param>
    /// <param name="cancellationToken"></param>
    Task<IEnumerable<PatientCompactDto>> GetPatientsAsync(int fromIndex, int count, IQueryList query, 
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the reduced dto of the patient at given index, or null if no patient or if changed in the meantime.
    ///
    /// Used by: Patient Data Grid Control
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// </summary>
    Task<PatientCompactDto> TryGetPatientAtIndexAsync(int index,IQueryList query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns an index using the query and the parameters passed in for patient guid.
    ///
    /// Used by: Patient Data Grid Control
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// Wraps:   PatientBasicRepository.GetPatientRowIDByGuid
    /// </summary>
    Task<int> GetIndexOfPatientAsync(Guid patient, IQueryList query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns a range of patient guids for the query and the parameters given, using the repo method GetPatientKeyQueryResponseOrdered
    ///
    /// Used by: PatientSelectorViewModel_AvailableOnline
    ///          PatientManagementViewModel_AvailableOnline
    /// </summary>
    /// <returns>The patient guids</returns>
    Task<IEnumerable<Guid>> GetPatientGuidsAsync(int fromIndex, int pageSize, IQueryList query, 
        CancellationToken cancellationToken = default);
};

// ReSharper disable UnusedMemberInSuper.Global
// ReSharper disable InconsistentNaming
// ReSharper disable  IdentifierTypo
#pragma warning disable CA1716

using System.Collections.Generic;
using System.ServiceModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;

namespace VelnoLin.Data.PatientManagement.Contracts;

/// <summary>
///     Service interface for ILegacyPatientDataService functionality
/// </summary>
[ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
public interface ILegacyPatientDataService : IDataServiceBase<PatientDto>
{
    /// <summary>
    ///     Searches the patient.
    /// </summary>
    /// <param name="queryList">The query list</param>
    /// <param name="pageSize">Size of the page.</param>
    /// <param name="pageIndex">Index of the page.</param>
    /// <param name="includeDeleted">if set to <c>true</c> [include deleted].</param>
    /// <returns></returns>
    [OperationContract]
    List<PatientDto> SearchPatients(VelnoLin.Tools.Extensions.Query.QueryList queryList, int pageSize, int pageIndex,
        bool includeDeleted = false);

    /// <summary>
    ///     Gets all by key.
    /// </summary>
    /// <param name="keys">The keys to look for.</param>
    /// <param name="includeDeleted">if set to <c>true</c> [include deleted].</param>
    /// <returns></returns>
    [OperationContract]
    IList<PatientDto> GetAllByKey(IList<int> keys, bool includeDeleted = false);

    /// <summary>
    ///     Posts the patient query count.
    /// </summary>
    /// <param name="queryList">The query list.</param>
    /// <param name="includeDeleted">if set to <c>true</c> [include deleted].</param>
    /// <returns>Count</returns>
    [OperationContract]
    int PostPatientQueryCount(VelnoLin.Tools.Extensions.Query.QueryList queryList, bool includeDeleted = false);

    /// <summary>
    ///     Returns the initial letter count.
    /// </summary>
    /// <param name="descendingOrder">descendingOrder = true; ascending otherwise.</param>
    /// <param name="includeDeleted">true - include deleted patients. False - not.</param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetInitialLetterCount(bool descendingOrder = false, bool includeDeleted = false);

    /// <summary>
    ///     Returns the firstname initial letter count.
    /// </summary>
    /// <param name="descendingOrder">descendingOrder = true; ascending otherwise.</param>
    /// <param name="includeDeleted">true - include deleted patients. False - not.</param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetFirstNameInitialLetterCount(bool descendingOrder = false,
        bool includeDeleted = false);

    /// <summary>
    ///     Returns the year of birth count.
    /// </summary>
    /// <param name="descendingOrder">descendingOrder = true; ascending otherwise.</param>
    /// <param name="includeDeleted">true - include deleted patients. False - not.</param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetYearOfBirthCount(bool descendingOrder = false, bool includeDeleted = false);

    /// <summary>
    ///     Returns the last image year count.
    /// </summary>
    /// <param name="descendingOrder">descendingOrder = true; ascending otherwise.</param>
    /// <param name="includeDeleted">true - include deleted patients. False - not.</param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetLastImageYearCount(bool descendingOrder = false, bool includeDeleted = false);

    /// <summary>
    ///     Get the index count of category CardId.
    /// </summary>
    /// <param name="descendingOrder">descending or not</param>
    /// <param name="includeDeleted">true - include deleted patients. False - not.</param>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, int> GetCardIndexCount(bool descendingOrder, bool includeDeleted = false);

    /// <summary>
    ///     Gets the patient row identifier.
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    Dictionary<string, string> GetPatientRowId(bool descendingOrder, IDictionary<string, object> parameters = null, bool includeDeleted = false);

    /// <summary>
    ///     Saves the patients.
    /// </summary>
    /// <returns></returns>
    [OperationContract]
    PatientSaveResults SaveAll(IEnumerable<PatientDto> patients);

    /// <summary>
    ///     Adds deletion tag
    /// </summary>
    /// <param name="patientId">The patient id.</param>
    /// <param name="stationId">The station id.</param>
    /// <param name="userId">The user id.</param>
    [OperationContract]
    void AddDeletionTag(int patientId, string stationId, int userId);

    /// <summary>
    ///     Removes deletion tag
    /// </summary>
    /// <param name="patientId">The patient id.</param>
    /// <param name="stationId">The station id.</param>
    /// <param name="userId">The user id.</param>
    [OperationContract]
    void RemoveDeletionTag(int patientId, string stationId, int userId);
}

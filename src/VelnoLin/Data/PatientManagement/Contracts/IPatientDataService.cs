/*
 * Declares the WCF service contract for patient records, built on a generic base contract for
 * PatientDto. It covers paged searching and counting by QueryList, lookup by a list of keys,
 * grouped count tables keyed by string, batch saving and deletion tagging. Most operations take an
 * includeDeleted flag that defaults to false.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Query;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.PatientManagement.Contracts
{
    [ServiceContract(Namespace = @"http://imaging-vendor.example/imaging/fenterix/services")]
    public interface IPatientDataService: IDataServiceBase<PatientDto>
    {
        /// <summary>
        /// PostPatientQueryCount takes the same QueryList and includeDeleted arguments, so a caller
        /// can pair it with this paged search.
        /// </summary>
        [OperationContract]
        List<PatientDto> SearchPatients(QueryList queryList, int pageSize, int pageIndex, bool includeDeleted = false);
        [OperationContract]
        IList<PatientDto> GetAllByKey(IList<int> keys, bool includeDeleted = false);
        [OperationContract]
        int PostPatientQueryCount(QueryList queryList, bool includeDeleted = false);
        [OperationContract]
        Dictionary<string, int> GetInitialLetterCount(bool descendingOrder = false, bool includeDeleted = false);
        [OperationContract]
        Dictionary<string, int> GetFirstNameInitialLetterCount(bool descendingOrder = false, bool includeDeleted = false);
        [OperationContract]
        Dictionary<string, int> GetYearOfBirthCount(bool descendingOrder = false, bool includeDeleted = false);
        [OperationContract]
        Dictionary<string, int> GetLastImageYearCount(bool descendingOrder = false, bool includeDeleted = false);
        /// <summary>
        /// Unlike the other count tables, descendingOrder has no default here, so every caller must
        /// pass it.
        /// </summary>
        [OperationContract]
        Dictionary<string, int> GetCardIndexCount(bool descendingOrder, bool includeDeleted = false);
        /// <summary>
        /// The parameters dictionary is optional and defaults to null.
        /// </summary>
        [OperationContract]
        Dictionary<string, string> GetPatientRowId(bool descendingOrder, IDictionary<string, object> parameters = null, bool includeDeleted = false);
        [OperationContract]
        PatientSaveResults SaveAll(IEnumerable<PatientDto> patients);
        [OperationContract]
        void AddDeletionTag(int patientId, string stationId, int userId);
        [OperationContract]
        void RemoveDeletionTag(int patientId, string stationId, int userId);
        /// <summary>
        /// This is the only operation declaring a typed fault, so clients can catch
        /// FaultException&lt;ValidationResult&gt; from it.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ValidationResult))]
        PatientDto SaveWithoutNotification(PatientDto item);
    }
}

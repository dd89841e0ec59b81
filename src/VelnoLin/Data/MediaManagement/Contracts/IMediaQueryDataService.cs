/*
 * Declares a WCF service contract of read-only media queries: a patient's media, paged and
 * optionally with deleted ones, media counts, tree elements, a check that listed media belong to a
 * patient, and free searches over an IQueryList.
 */
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Data.Dto;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaQueryDataService
    {
        /// <summary>
        /// The argument order here is pageIndex then pageSize, the reverse of SearchMedia and
        /// CountMedia below.
        /// </summary>
        [OperationContract]
        IList<MediaBaseDto> GetAllFromPatientByKey(int patientKey, int pageIndex, int pageSize, bool includeDeleted = false);

        [OperationContract]
        int GetMediaCountByPatientKey(int patientKey, bool includeDeleted = false, bool onlyDisplayable = true);

        [OperationContract]
        IList<MediaBaseDto> GetAllFromPatientByMediaDescriptor(int patientKey, MediaBaseDescriptorDto mediaBaseDescriptor, int pageIndex, int pageSize, bool includeDeleted = false);

        [OperationContract]
        bool HasPatientXRayImages(int patientKey);

        [OperationContract]
        IList<MediaBaseDto> GetTreeElementsForMedia(System.Guid mediaGuid);

        [OperationContract]
        bool DoesPatientBelongToMediaList(IList<System.Guid> mediaGuidList, System.Guid patientGuid);

        [OperationContract]        
        IList<MediaBaseDto> SearchMedia(IQueryList propertiesToFind, int pageSize, int pageIndex, bool includeDeleted = false);

        /// <summary>
        /// Takes the same paging arguments as SearchMedia although it returns a single count.
        /// </summary>
        [OperationContract]
        int CountMedia(IQueryList query, int pageSize, int pageIndex, bool includeDeleted = false);
    }
}

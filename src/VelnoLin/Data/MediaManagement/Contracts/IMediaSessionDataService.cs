/*
 * Declares a WCF service contract for media sessions on top of IDataServiceBase for
 * MediaSessionDto, with lookups keyed by patient guid and persistence checks keyed by session
 * guid.
 */
using VelnoLin.Data.Dto;
using VelnoLin.Data.Services.Contracts.Base;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement.Contracts 
{
    [ServiceContract(Namespace = "http://evvovik.com/imaging/fenterix/services")]
    public interface IMediaSessionDataService : IDataServiceBase<MediaSessionDto>
    {
        /// <summary>
        /// Paging order is pageIndex then pageSize.
        /// </summary>
        [OperationContract]
        IList<MediaSessionDto> GetAllByPatientGuid(Guid patient, int pageIndex, int pageSize, bool includeDeleted = false);

        /// <summary>
        /// exceptSessionGuid names one session to leave out of the returned guids.
        /// </summary>
        [OperationContract]
        System.Collections.Generic.IList<System.Guid> GetAnonymousSessionGuidsForPatient(System.Guid patientGuid, System.Guid exceptSessionGuid, bool includeDeleted = false);

        [OperationContract]
        VelnoLin.Data.Dto.MediaSessionDto TryGetLastSession(System.Guid patientGuid, bool includeDeleted = false);

        [OperationContract]
        System.Guid TryGetSessionGuidForPatient(System.Guid patientGuid, string sessionTitle, bool includeDeleted = false);

        /// <summary>
        /// Only this persistence check takes includeDeleted; IsSessionPersisted below has no such
        /// flag.
        /// </summary>
        [OperationContract]
        bool IsNamedSessionPersisted(System.Guid sessionGuid, bool includeDeleted = false);

        [OperationContract]
        bool IsSessionPersisted(System.Guid sessionGuid);        
    }
}

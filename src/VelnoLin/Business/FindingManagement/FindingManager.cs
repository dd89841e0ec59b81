using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.FindingManagement.Contracts;

namespace VelnoLin.Business.FindingManagement
{
    /// <summary>
    /// The findings of the media over the finding data service: a finding is stored for the patient of its medium,
    /// its view focus as typed metadata of the finding in the diagnosis metadata namespace; findings are read-locked
    /// while a user looks at them. The finding events come from the data service's notifications (FindingEventBridge).
    /// </summary>
    public class FindingManager : IFindingManager
    {
        /// <summary>
        /// Metadata namespace that holds the view focus of each finding.
        /// </summary>
        public const string DiagnosisMetadataNamespace = "FENTERIX.Internal.Diagnosis";

        private readonly IFindingDataService _findingDataService;
        private readonly IUserManager _userManager;
        private readonly ILocker _locker;
        private readonly INamespaceRepository _namespaceRepository;
        private readonly Func<IFindingModel> _findingFactory;
        private readonly Guid _lockInstance = Guid.NewGuid();

        public FindingManager(IFindingDataService findingDataService, IUserManager userManager, ILocker locker,
            INamespaceRepository namespaceRepository, Func<IFindingModel> findingFactory)
        {
            _findingDataService = findingDataService;
            _userManager = userManager;
            _locker = locker;
            _namespaceRepository = namespaceRepository;
            _findingFactory = findingFactory;
        }

        public IEnumerable<IFindingModel> GetFindingsOfMedia(IMediaBaseModel mediaBaseModel)
        {
            return _findingDataService.GetAllFindingsByMediaId(mediaBaseModel.Id, 0, 0)
                .Select(dto => (IFindingModel)ToModel(dto, mediaBaseModel))
                .ToList();
        }

        public void SaveFindings(IEnumerable<IFindingModel> findings)
        {
            foreach (var finding in findings.Cast<FindingModel>())
            {
                var dto = finding.WriteTo(finding.Dto);
                if (finding.AssociatedMediaBaseModel is IMediaBaseModelInternal medium && medium.MediaBase.PatientKey.HasValue)
                    dto.PatientId = medium.MediaBase.PatientKey.Value;
                var saved = _findingDataService.Save(dto);
                finding.ReadFrom(saved, finding.AssociatedMediaBaseModel, finding.ResponsibleDoctor);
                if (finding.ViewFocus != null)
                    Diagnosis.StoreMetadataFor(finding.ViewFocus.ToMetaDataDto(), typeof(IFindingModel), finding.Guid);
            }
        }

        public void DeleteFinding(IFindingModel finding)
        {
            // A finding never stored has no record to delete.
            if (!finding.IsTransient)
                _findingDataService.Delete(((FindingModel)finding).Dto.Key);
        }

        public bool HasFinding(int mediaId) => _findingDataService.HasAnyFindingsForMedia(mediaId);

        public void ReadLockFinding(IFindingModel finding) => ReadLockFindings(new[] { finding });

        public void ReadLockFindings(IEnumerable<IFindingModel> findings) => _locker.AcquireLocks(ReadLockRequests(findings));

        public void ReleaseFinding(IFindingModel findingGuid) => ReleaseFindings(new[] { findingGuid });

        public void ReleaseFindings(IEnumerable<IFindingModel> findings) => _locker.ReleaseLocks(ReadLockRequests(findings));

        public Task<int> CountFindingsAsync(int mediaId, CancellationToken cancellationToken) =>
            Task.Run(() => _findingDataService.GetFindingCountByMediaId(mediaId), cancellationToken);

        private FindingModel ToModel(FindingDto dto, IMediaBaseModel mediaBaseModel)
        {
            var finding = (FindingModel)_findingFactory();
            finding.ReadFrom(dto, mediaBaseModel, dto.ResponsibleDoctorId == 0 ? null : _userManager.GetUserModel(dto.ResponsibleDoctorId));
            if (Diagnosis.TryLoadMetadataFor(dto.Guid, typeof(IFindingModel), typeof(ViewFocusStateMetaData)) is ViewFocusStateMetaData viewFocus)
                finding.ViewFocus = ViewFocusState.FromMetaDataDto(viewFocus, mediaBaseModel);
            return finding;
        }

        private IEnumerable<LockRequest> ReadLockRequests(IEnumerable<IFindingModel> findings) =>
            findings.Select(finding => new LockRequest(finding.Guid, _lockInstance, LockLevel.Read, LockType.Finding, null)).ToList();

        private INamespace Diagnosis => _namespaceRepository.GetNamespaceFor(DiagnosisMetadataNamespace);
    }
}

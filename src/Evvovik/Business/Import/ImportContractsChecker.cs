/*
 * Supplies the checks an import runs before and around storing media. Each Assert method returns
 * quietly on success and otherwise throws a plain Exception naming the failing item root. It also
 * walks a MediaInfo tree, locks and releases the Guids of the models being created, and logs when
 * the assigned patient differs from the patient recorded in the import data. The lease array
 * returned by LockMediaBaseModelsAndAssert is the one to hand back to ReleaseLocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Tools.Extensions.Progress;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import
{
	public class ImportContractsChecker
	{
	    private readonly IMediaWorkflowMemoryChecker _memChecker;
	    private readonly IChunkService _chunkService;
	    private readonly ILockManager _lockManager;
        private readonly IMediaToPatientAssignmentLogger _assignmentLogger;

	    public ImportContractsChecker(IMediaWorkflowMemoryChecker memChecker, IChunkService chunkService, ILockManager lockManager, IMediaToPatientAssignmentLogger assignmentLogger)
	    {
	        _memChecker = memChecker;
	        _chunkService = chunkService;
	        _lockManager = lockManager;
            _assignmentLogger = assignmentLogger;
	    }

        public void AssertPatientIsAssigned(MediaInfo mediaInfo, IPatientModel assignedPatient)
        {
            if (assignedPatient != null)
                return;

            throw new Exception($"No patient assigned to item root {mediaInfo.Filepath}");
        }

	    public void AssertMediaIsNotDuplicate(MediaDuplicationType mediaDuplicationType)
	    {
	        // Any value other than None blocks the import, including DuplicateImplicit from the
	        // in-batch check.
	        if(mediaDuplicationType != MediaDuplicationType.None)
                throw new Exception("Duplicate media cannot be imported without acknowledgement");
	    }

	    public void AssertMemoryIsSufficient(MediaInfo mediaInfo)
	    {
            // Sums CalculatedMemorySize over the root and every descendant as a long, starting
            // from 0.
            var memCheck = GetSelfAndAllChildren(mediaInfo)
                       .Aggregate(0L, (l, r) => l + r.CalculatedMemorySize);
	        if (_memChecker.IsEnoughMemoryAvailableToImportMedia(memCheck))
                return;

            throw new Exception($"Not enough memory to load all {memCheck} bytes of media data from import item root {mediaInfo.Filepath}");
        }

	    public void AssertDiskspaceIsSufficient(List<IMediaBaseModel> flatModels, MediaInfo mediaInfo)
	    {
            // Sums over the already flattened models rather than the MediaInfo tree, and a total
            // equal to the free space still passes.
            var diskCheck = flatModels.Aggregate(0UL, (sum, it) => sum + it.CalculatedMemorySize);
            var left = _chunkService.GetAvailiableSpaceInPDataRedesign();
	        if (diskCheck <= left)
                return;

	        throw new Exception($"Not enough memory to store all {diskCheck} bytes of media data to disk from import item root {mediaInfo.Filepath}");
	    }

        public static IEnumerable<MediaInfo> GetSelfAndAllChildren(MediaInfo start)
        {
            // Lazy pre-order walk: the start node comes first, then each child's full subtree in
            // order. A root R with children A (which has child A1) and B yields R, A, A1, B.
            return new[]{start}.Concat(start.Children.SelectMany(GetSelfAndAllChildren));
        }

	    public ILockLease[] LockMediaBaseModelsAndAssert(IEnumerable<IMediaBaseModel> flatModels)
	    {
	        var resources = flatModels.Select(it => it.Guid).ToArray();

            var leases = _lockManager.LockResource(resources).ToArray();
            // Throws only when no lease at all came back.
            if (leases.Any())
	            return leases;
	        throw new Exception("Some newly created MBMs could not be locked");
	    }

	    public void ReleaseLocks(ILockLease[] leases)
	    {
	        _lockManager.ReleaseLocks(leases);
	    }

	    public void AuditChangeOfOriginalPatient(IMediaBaseModel mediaBaseModel, MediaInfo mediaInfo, IPatientModel assignedPatient)
	    {
	        // Without recorded patient info in the import there is no original patient to compare
	        // against, so nothing is logged.
	        if(!mediaInfo.PatientInfo.HasValue)
                return;

            var originalPatientInfo = mediaInfo.PatientInfo.Value;
            var assignedPatientInfo = assignedPatient.GetPatientImportInfo();

	        if (!assignedPatientInfo.Equals(originalPatientInfo))
	            _assignmentLogger.LogReassignmentOfPatient(mediaBaseModel, originalPatientInfo, assignedPatientInfo);
	    }
    }
}

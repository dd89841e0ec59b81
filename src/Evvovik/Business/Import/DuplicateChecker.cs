/*
 * Marks each media import item as a duplicate or not, first against media already stored for its
 * patient and then against other items in the same batch. PerformCompleteCheck runs both passes in
 * that order on the same array. The second pass only looks at items the first left as None, so a
 * database match is never overwritten by the batch check. Results are written straight into each
 * item's MediaDuplicationType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.Business.Import.Contracts;
using Evvovik.Business.Import.Utils;

namespace Evvovik.Business.Import
{
	public partial class DuplicateChecker : IDuplicateChecker
    {
		private readonly IMediaManager _mediaManager;

	    public DuplicateChecker(IMediaManager mediaManager)
		{
			_mediaManager = mediaManager;
	    }

		public void PerformCompleteCheck(IMediaImportItem[] itemsToUpdate)
		{
			// Must run first, because the batch pass below skips every item this pass has already
			// flagged.
			CheckDuplicationInDatabase(itemsToUpdate);
			CheckDuplicationInGivenItems(itemsToUpdate);
		}

		private void CheckDuplicationInDatabase(IMediaImportItem[] itemsToCheck)
		{
			var itemsToCheckForById = itemsToCheck.Where(HasTreeGuids).ToList();

			foreach (var item in itemsToCheckForById)
			{
				item.MediaDuplicationType = CheckByGuid(item);
			}

			// Items with no Guid anywhere in their MediaInfo tree fall back to the hash check, so
			// no item is checked both ways.
			var itemsToCheckForByHash = itemsToCheck.Except(itemsToCheckForById);
			foreach (var item in itemsToCheckForByHash)
			{
				item.MediaDuplicationType = CheckByHash(item);
			}
		}

		private static bool HasTreeGuids(IMediaImportItem itemToCheck)
		{
			return GetTreeContainedGuids(itemToCheck).Any();
		}

		private static IReadOnlyCollection<Guid> GetTreeContainedGuids(IMediaImportItem that)
		{
			return ImportContractsChecker.GetSelfAndAllChildren(that.MediaInfo)
				.SelectMany(it => it.ContainedGuids)
				.ToList();
		}

		private MediaDuplicationType CheckByHash(IMediaImportItem importItem)
		{
			// With no assigned patient there is nothing to compare against, so the item counts as
			// new. Otherwise any tree hash the patient already has makes it a Duplicate: hashes
			// ["a","b"] with "b" already stored for that patient gives Duplicate.
			var assignedPatient = importItem.AssignedPatient;
			if (assignedPatient == null)
				return MediaDuplicationType.None;

			var hashes = GetTreeContainedHashes(importItem);
			if (!hashes.Any(it => _mediaManager.PatientHasMedia(assignedPatient, it)))
				return MediaDuplicationType.None;

			return MediaDuplicationType.Duplicate;
		}

		private static IReadOnlyCollection<string> GetTreeContainedHashes(IMediaImportItem that)
		{
			return ImportContractsChecker.GetSelfAndAllChildren(that.MediaInfo)
				.Select(it => it.ImportHash)
				.Where(it => it != null)
				.ToList();
		}

		private static void CheckDuplicationInGivenItems(IEnumerable<IMediaImportItem> itemsToUpdate)
		{
			var patientComparer = new ConcatKeyPatientEqualityComparer();

			var itemGroupsByPatientId = itemsToUpdate.Where(it => it.MediaDuplicationType == MediaDuplicationType.None)
				.Where(it => it.GetEffectivePatient() != null)
				.GroupBy(key => key.GetEffectivePatient().Value, patientComparer);

			var hashes = new List<string>();
			var idsBeforeImport = new List<Guid>();

			foreach (var itemGroup in itemGroupsByPatientId)
			{
				// Cleared for each patient group, so equal hashes only count within one patient.
				// The first item with a given hash stays None and every later one becomes
				// DuplicateImplicit.
				hashes.Clear();

				foreach (var item in itemGroup)
				{
					if (item.MediaInfo.TopLevelGuid != null)
					{
						item.MediaDuplicationType = idsBeforeImport.Contains(item.MediaInfo.TopLevelGuid.Value) ? MediaDuplicationType.DuplicateImplicit : MediaDuplicationType.None;
						idsBeforeImport.Add(item.MediaInfo.TopLevelGuid.Value);
					}
					else if (!string.IsNullOrEmpty(item.MediaInfo.ImportHash))
					{
						item.MediaDuplicationType = hashes.Contains(item.MediaInfo.ImportHash) ? MediaDuplicationType.DuplicateImplicit : MediaDuplicationType.None;
						hashes.Add(item.MediaInfo.ImportHash);
					}
				}
			}
		}
	}
}

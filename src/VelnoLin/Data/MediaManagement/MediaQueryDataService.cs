/*
 * Answers media queries for a patient by building AND query lists over MediaBaseDto fields and
 * handing them to the data repository, either directly or through SearchMedia and CountMedia.
 * Unless includeDeleted is set, those two add filters that drop deleted and hidden media. The
 * paged methods pass page size and index straight through, while the count and tree lookups pass 0
 * and 0. Patient membership first resolves the patient by Guid, then checks media against that
 * patient's key.
 */
using VelnoLin.Data.Dto;
using static VelnoLin.Data.Dto.Extensions;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace VelnoLin.Data.MediaManagement
{
	/// <summary>
	/// One shared instance serves concurrent calls, so any state added to this class must be
	/// thread-safe.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
		ConcurrencyMode = ConcurrencyMode.Multiple)]
	public sealed class MediaQueryDataService : DataServiceBase<MediaBaseDto>, IMediaQueryDataService
	{
		public MediaQueryDataService(IDataRepository dataRepository) : base(dataRepository)
		{
		}

		public IList<MediaBaseDto> GetAllFromPatientByKey(int patientKey, int pageIndex, int pageSize, bool includeDeleted = false)
		{
			ArgumentAssert.InRange(patientKey > 0, patientKey, nameof(patientKey), "patientKey <= 0");
			ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "pageSize < 0");
			ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "pageIndex < 0");

			var query = new AndQueryList();
			query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);

			return new List<MediaBaseDto>(SearchMedia(query, pageSize, pageIndex, includeDeleted));
		}

		public int GetMediaCountByPatientKey(int patientKey, bool includeDeleted = false, bool onlyDisplayable = true)
		{
			ArgumentAssert.InRange(patientKey > 0, patientKey, nameof(patientKey), "patientKey <= 0");

			var query = new AndQueryList();
			query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);

			// The count is taken from loaded results instead of CountMedia, so that the
			// displayable filter on Descriptor can be applied in memory.
			var results = SearchMedia(query, 0, 0, includeDeleted);

			if (onlyDisplayable)
			{
				return results.Where(medium => medium.Descriptor.IsDisplayable).Count();
			}

			return results.Count();
		}
        
		public bool HasPatientXRayImages(int patientKey)
		{
			// This check spans 0 to int.MaxValue, so a key of 0 passes here.
			ArgumentAssert.InRange(0, int.MaxValue, patientKey, nameof(patientKey));

			var query = new AndQueryList();
			query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);
			// The nested property path "Descriptor.IsXRay" filters on a field of the descriptor.
			query.AddQueryEntry(nameof(MediaBaseDto.Descriptor) + "." + nameof(MediaBaseDescriptorDto.IsXRay), true);

			return Any(query, false);
		}

		public IList<MediaBaseDto> GetTreeElementsForMedia(Guid mediaGuid)
		{
			var medium = GetByGuid(mediaGuid);
			if (medium is not null)
			{
				var query = new AndQueryList();
				query.AddQueryEntry(nameof(MediaBaseDto.RootNode), medium.RootNode);

				// Media sharing the root node form the tree. If the starting medium is itself
				// deleted or hidden, deleted and hidden siblings are kept, so the tree can still
				// be found.
				return SearchMedia(query, 0, 0, medium.IsDeleted || medium.IsHidden);
			}

			// An unknown Guid gives an empty list, not null.
			return new List<MediaBaseDto>();
		}

		public IList<MediaBaseDto> GetAllFromPatientByMediaDescriptor(int patientKey, MediaBaseDescriptorDto mediaBaseDescriptor, int pageIndex, int pageSize, bool includeDeleted = false)
		{
			ArgumentAssert.InRange(patientKey > 0, patientKey, nameof(patientKey), "patientKey <= 0");
			Assertion.NotNull(mediaBaseDescriptor, () => mediaBaseDescriptor);

			var query = new AndQueryList();
			query.AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientKey);
			// Only the descriptor's LogicalName is matched; its other fields are ignored.
			query.AddQueryEntry(nameof(MediaBaseDto.Descriptor) + "." + nameof(MediaBaseDescriptorDto.LogicalName), mediaBaseDescriptor.LogicalName);
			
			return SearchMedia(query, pageSize, pageIndex, includeDeleted).ToList();
		}

		public IList<MediaBaseDto> SearchMedia(IQueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
		{
			ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof(pageIndex), "Invalid page index");
			ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof(pageSize), "Invalid page size");

			if (!includeDeleted)
			{
				// An AND list passed in gains the extra entries on the caller's own instance.
				query = ExtendQueryByExcludeDeleted(query);
			}

			return DataRepository.Search<MediaBaseDto>(query, pageSize, pageIndex);
		}

		public int CountMedia(IQueryList query, int pageSize, int pageIndex, bool includeDeleted = false)
		{
			ArgumentAssert.InRange(pageIndex >= 0, pageIndex, nameof (pageIndex), "Invalid page index");
			ArgumentAssert.InRange(pageSize >= 0, pageSize, nameof (pageSize), "Invalid page size");

			if (!includeDeleted)
			{
				query = ExtendQueryByExcludeDeleted(query);
			}

			return DataRepository.SearchCount<MediaBaseDto>(query, pageSize, pageIndex);
		}

		public bool DoesPatientBelongToMediaList(IList<Guid> mediaGuidList, Guid patientGuid)
		{
 			var patientQuery = new AndQueryList()
 				.AddQueryEntry(nameof(PatientDto.Guid), patientGuid);

			// SingleOrDefault yields null when no patient matches, which returns false. It throws
			// if more than one patient matches.
			var patientDto = DataRepository.Search<PatientDto>(patientQuery, 0, 0).SingleOrDefault();

			if (patientDto is null)
			{
                return false;
			}

            // True if any listed medium belongs to the patient, not only if all do. Deleted and
            // hidden media are not excluded here.
            var mediaQuery = new AndQueryList()
                .AddQueryEntry(nameof(MediaBaseDto.Guid), mediaGuidList, QueryOperator.In)
                .AddQueryEntry(nameof(MediaBaseDto.PatientKey), patientDto.Key);

            return DataRepository.Any<MediaBaseDto>(mediaQuery);
        }

		/// <summary>
		/// An OR list is wrapped as a sub-list of a new AND list, so the filters apply to the
		/// whole. For example, OR(A, B) becomes AND(OR(A, B), IsDeleted=false, IsHidden=false).
		/// Appending to the OR list itself would instead match A, B or any undeleted medium.
		/// </summary>
		private static IQueryList ExtendQueryByExcludeDeleted(object query)
		{
			if (((IQueryList)query).QueryType == QueryListType.Or)
			{
				query = new AndQueryList().AddSubQueryList((IQueryList)query);
			}

			((IQueryList)query).AddQueryEntry(nameof(MediaBaseDto.IsDeleted), false);
			((IQueryList)query).AddQueryEntry(nameof(MediaBaseDto.IsHidden), false);

			return (IQueryList)query;
		}
	}
}

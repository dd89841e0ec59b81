using System.Linq;
using Evvovik.Business.Import.Contracts;

namespace Evvovik.Business.Import
{
	public partial class DuplicateChecker
	{
		/// <summary>
		/// An item whose tree carries the identifier of a medium already stored is a duplicate.
		/// </summary>
		private MediaDuplicationType CheckByGuid(IMediaImportItem importItem)
		{
			return GetTreeContainedGuids(importItem).Any(guid => _mediaManager.DoesMediumExist(guid))
				? MediaDuplicationType.Duplicate
				: MediaDuplicationType.None;
		}
	}
}

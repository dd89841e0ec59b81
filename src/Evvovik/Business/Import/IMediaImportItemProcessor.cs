using System.Collections.Generic;
using System.Threading;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;

namespace Evvovik.Business.Import
{
	/// <summary>
	/// Stores imported media items in one call and reports the combined result.
	/// </summary>
	public interface IMediaImportItemProcessor
	{
		/// <summary>
		/// Saves the import items.
		/// </summary>
		/// <param name="givenItems">All items to be saved.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <param name="importDuplicates">Whether duplicates are imported as well.</param>
		/// <returns>The result of the import.</returns>
		IImportResult StoreMediaImportItems(IList<IMediaImportItem> givenItems, CancellationToken cancellationToken, bool importDuplicates);
	}
}

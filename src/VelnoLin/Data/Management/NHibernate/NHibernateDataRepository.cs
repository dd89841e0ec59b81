using NHibernate;
using VelnoLin.Data.Dto.Base;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System.Threading;
using VelnoLin.Data.Management.NHibernate.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Data.Management.NHibernate
{
	/// <summary>
	/// DataRepository implementation using NHibernate.
	/// </summary>
	public partial class NHibernateDataRepository : VelnoLin.Data.Management.Contracts.IDataRepository
	{
		/// <summary>
		/// Retrieves a specific item identified by key. This version is synchronous, so use with caution!
		/// </summary>
		/// <param name="key">Item Key</param>
		/// <returns>Returns specific item if found, null otherwise.</returns>
		public TDto Load<TDto>(int key) where TDto : DtoBase => AsyncExtensions.CallSynchronous<int, TDto>(LoadAsync<TDto>, key, CancellationToken.None);

		/// <summary>
		/// Get a paged set of results from a data repository based on existing objects.
		/// </summary>
		/// <param name="pageIndex">Page index.</param>
		/// <param name="pageSize">Page size.</param>
		/// <returns>Returns a paged list of results.</returns>
		public List<TDto> GetAll<TDto>(int pageIndex, int pageSize) where TDto : DtoBase => AsyncExtensions.CallSynchronous<int, int, List<TDto>>(GetAllAsync<TDto>, pageIndex, pageSize, CancellationToken.None);

		/// <summary>
		/// Delete a specific item from the data repository. This version is synchronous, so use with caution!
		/// </summary>
		/// <param name="item">The item to delete.</param>
		public void Delete<TDto>(TDto item) where TDto : DtoBase => AsyncExtensions.CallSynchronous<TDto>(DeleteAsync<TDto>, item, CancellationToken.None);

		/// <summary>
		/// Insert an item into the data repository. This version is synchronous, so use with caution!
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <returns>Return the newly added item.</returns>
		public TDto Insert<TDto>(TDto item) where TDto : DtoBase => AsyncExtensions.CallSynchronous<TDto, TDto>(InsertAsync<TDto>, item, CancellationToken.None);

		/// <summary>
		/// Update an item in the data repository. This version is synchronous, so use with caution!
		/// </summary>
		/// <param name="item">The item to update.</param>
		/// <returns>Return the updated item.</returns>
		public TDto Update<TDto>(TDto item) where TDto : DtoBase => AsyncExtensions.CallSynchronous<TDto, TDto>(UpdateAsync<TDto>, item, default);

		/// <summary>
		/// Save an item into the data repository. This version is synchronous, so use with caution!
		/// </summary>
		/// <param name="item">The item to update/save.</param>
		/// <returns>Return the updated/saved item.</returns>
		public TDto Save<TDto>(TDto item) where TDto : DtoBase => AsyncExtensions.CallSynchronous<TDto, TDto>(SaveAsync<TDto>, item, CancellationToken.None);
	}
}

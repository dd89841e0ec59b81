using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Data.Services.Contracts.Parameters;

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Data.Services.Contracts.Base
{
	/// <summary>
	///		Generic interface used for our WCF services
	///		Has methods for CRUD operations.
	/// </summary>
	[ServiceContract]
	public interface IDataServiceBase<TDto> where TDto : DtoBase
	{
		/// <summary>
		///		Gets all of the records paged.  Note, that for large 
		///		tables (>50K entries) a default page size should be
		///		100 items to avoid slowness.
		/// </summary>
		Task<List<TDto>> GetAllAsync(int pageIndex, int pageSize, CancellationToken cancellationToken);

		/// <summary>
		///		Gets a specific item (by Id) from the database
		/// </summary>
		/// <param name="key">The Id to search by</param>
		/// <returns>The item searched for</returns>
		Task<TDto> GetByKeyAsync(int key, CancellationToken cancellationToken);

		/// <summary>
		///		Gets a specific item (by Guid) from the database
		/// </summary>
		/// <param name="guid">The Guid to search by</param>
		/// <returns>The item searched for</returns>
		Task<TDto> GetByGuidAsync(Guid guid, CancellationToken cancellationToken);

		/// <summary>
		///		Deletes an existing item
		/// </summary>
		/// <param name="key">The Id of the item to delete</param>
		Task DeleteAsync(int key, CancellationToken cancellationToken);

		/// <summary>
		///		If a new item is being created, pass in ALL properties.
		/// 
		///		If an existing item is being update, pass in the Id and only those properties that
		///		need to be updated (excluding those that cannot be altered)
		/// </summary>
		/// <param name="item">An instance of the TDto</param>
		/// <returns>The TDto that was created, or the full properties of an updated existing item with new updates tracked</returns>
		Task<TDto> SaveAsync(TDto item, CancellationToken cancellationToken);


		// Only used for the WCF definitions.

		[OperationContract]
		List<TDto> GetAll(int pageIndex = 0, int pageSize = 0);

		/// <summary>
		/// Synchronous operations carry the WCF contract; the async methods above are not operation
		/// contracts.
		/// </summary>
		[OperationContract]
		TDto GetByKey(int key);

		[OperationContract]
		TDto GetByGuid(Guid guid);

		[OperationContract]
		void Delete(int key);

		/// <summary>
		/// Validation failures reach the client as FaultException of ValidationResult.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ValidationResult))]
		TDto Save(TDto item);
	}
}

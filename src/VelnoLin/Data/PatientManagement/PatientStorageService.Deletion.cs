/*
 * Deletes one patient by key: the key, a lookup callback and a delete callback go to the scoped
 * manipulator, which supplies the query provider and entity context those callbacks use.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using static VelnoLin.Data.Dto.Extensions;
using VelnoLin.Data.Management;
using VelnoLin.Data.Management.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Data.Services.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Data.PatientManagement
{
	public partial class PatientStorageService : IPatientStorageService
	{

		#region DELETE

		/// <inheritdoc />
		public async Task DeleteAsync(int patientId, CancellationToken cancellationToken)
		{
			await _dbEntityScopedManipulator.DeleteInTransactionScopeAsync<int, PatientCompactDto>(
				patientId,
				GetPatientAsync, 
				DeletePatientAsync,
				cancellationToken);
			
			// A null query result becomes FenterixElementNotFoundException naming the requested
			// key.
			async Task<PatientCompactDto> GetPatientAsync(int patId, IDbQueryProvider queryProvider) => await queryProvider.QueryAsync<PatientCompactDto>(FindByKeyAsync, true).ConfigureAwait(true) ?? 
					throw new FenterixElementNotFoundException($"The patient with Key='{patientId}' was not found.");
			
			// Filters on the captured patientId, not the patId argument; SingleOrDefaultAsync
			// yields null for no match and throws if several rows share the key.
			Task<PatientCompactDto> FindByKeyAsync(IQueryable<PatientCompactDto> queryable) => queryable
				.SingleOrDefaultAsync(patient => patient.Key == patientId, cancellationToken);
			
			async Task DeletePatientAsync(PatientCompactDto affectedPatient, IDbEntityManipulator dbCtx) => await dbCtx.DeleteAsync(affectedPatient, cancellationToken).ConfigureAwait(true);
		}

		#endregion
	}
}

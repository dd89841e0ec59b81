using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.DocumentStore.Data.Commands.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.DocumentStore.Data.Dto.Extensions.Records;
using VelnoLin.Fundamentals.Data.Dto.Enums;
using VelnoLin.Fundamentals.Filtering.Contracts.Operation.Enums;
using VelnoLin.Fundamentals.Filtering.Contracts.Operation.Helper;
using VelnoLin.Fundamentals.Filtering.Contracts.Operation.Models;
using VelnoLin.Services.Notifications.Contract.Contracts;
using VelnoLin.Services.Notifications.Contract.Requests;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList
{
	public sealed partial class PatientListDataProvider : IPatientListDataProvider
	{
		/// <inheritdoc />
		public void Dispose()
		{

		}
	}
}

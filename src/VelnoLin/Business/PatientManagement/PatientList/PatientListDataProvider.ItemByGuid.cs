/*
 * Resolves a patient by Guid, first by scanning the in-memory _data collection under
 * _internalDataAccessLocker, then by asking the compact data service and converting its result
 * with GetModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    public sealed partial class PatientListDataProvider : IPatientListDataProvider
    {
        public async Task<IPatientModel> GetItemByGuidAsync(Guid guid, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            IPatientModel patientModel = null;

            // The lock covers only the scan and is released before the service call, since C#
            // forbids await inside a lock block.
            lock (_internalDataAccessLocker)
            {
                patientModel = _data.FirstOrDefault(p => p.Guid == guid);
            }

            if (patientModel is not null)
                return patientModel;

            // A model built from the service result is returned but not added to _data here.
            var patientCompactDto = await _patientCompactDataService.TryGetPatientAsync(guid, cancellationToken)
                .ConfigureAwait(false);

            // If the service also finds nothing, patientModel is still null and null is returned.
            if (patientCompactDto is not null)
                patientModel = GetModel(patientCompactDto);
            
            return patientModel;
        }

    }
}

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
using VelnoLin.Fundamentals.Contracts.SessionInformation;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Data.Contracts;
using VelnoLin.Tools.Extensions.Query.Contracts;

namespace VelnoLin.Business.PatientManagement.PatientList
{
    public sealed partial class PatientListDataProvider : IPatientListDataProvider
    {
        public async Task<IPatientModel> GetByIdAsync(Guid guid, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            IPatientModel patientModel = null;

            lock (_internalDataAccessLocker)
            {
                patientModel = _data.FirstOrDefault(p => p.Guid == guid);
            }

            // A patient already loaded is returned without calling the store.
            if (patientModel is not null)
                return patientModel;

            var patientCompactDto = await _patientCompactDataService.TryGetPatientAsync(guid, cancellationToken)
                .ConfigureAwait(false);

            // Returns null when neither the loaded list nor the store has the id.
            if (patientCompactDto is not null)
                patientModel = GetModel(patientCompactDto);
            
            return patientModel;
        }

        public async Task<IEnumerable<IPatientModel>> GetAsync(int offset, int count, IQueryList query, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Only a request for the first page refreshes the store's cache, so later pages are
            // read from the same cached state.
            if (offset == 0)
                await _patientCompactDataService.RefreshCacheAsync(cancellationToken).ConfigureAwait(false);
            
            // The refresh may take a while, so cancellation is checked again before fetching.
            cancellationToken.ThrowIfCancellationRequested();

            var items = 
                await _patientCompactDataService.GetAsync(offset, count, query, cancellationToken).ConfigureAwait(false);
            
            lock (_internalDataAccessLocker)
            {
                // Loading the first page starts the list over.
                if (offset == 0)
                    _data.Clear();

                foreach (var item in items)
                {
                    // A patient already in the list is skipped, so overlapping pages add it only
                    // once.
                    if (_data.Any(i => i.Guid == item.Guid))
                        continue;

                    _data.Add(GetModel(item));
                }

                // Returns every patient loaded since the last first page, not only this page's
                // items.
                return _data;
            }
        }
    }
}

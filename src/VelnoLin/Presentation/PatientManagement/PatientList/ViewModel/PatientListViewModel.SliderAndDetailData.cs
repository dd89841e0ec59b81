/*
 * Loads slider data and a fresh copy of the selected patient from the data provider, each through
 * a cancellable awaited call. Both calls await without resuming on the captured context. Each
 * checks the token before writing a view-model property, so a cancelled load keeps the previous
 * value.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.Configuration;
using VelnoLin.Tools;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        public async Task LoadSliderData(CancellationToken ctx)
        {
            var data = await _dataProvider.GetSliderDataAsync(ctx)
                .ConfigureAwait(continueOnCapturedContext: false);

            ctx.ThrowIfCancellationRequested();

            SliderData = data;
        }

        public async Task LoadDetailViewData(CancellationToken ctx)
        {
            // Reads the selection once so a change during the await cannot alter which Guid is
            // fetched; with no selection, nothing loads.
            IPatientModel selected = SelectedPatient;
            if (selected != null)
            {
                IPatientModel data = await DataProvider.GetItemByGuidAsync(selected.Guid, ctx)
                    .ConfigureAwait(continueOnCapturedContext: false);
                ctx.ThrowIfCancellationRequested();

                // Because of ConfigureAwait(false), this setter may run on a thread-pool thread
                // rather than the caller's.
                SelectedPatient = data;
            }
        }
    }
}

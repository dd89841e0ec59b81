/*
 * Keeps the attending-doctor filter collection of the patient list in step with the user manager,
 * and estimates where a patient sits in the data provider's list. Doctors are fetched only on the
 * first call or when forced, and the collection is built once with a leading "all" entry. Later
 * fetches change it by Guid differences only, and it is re-sorted by OrderText on every call. The
 * index estimate returns the current ViewportOffset when the patient is already visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Extensions.Common;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientProfile;
using VelnoLin.Presentation.PatientManagement.PatientDetails.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientFilter;
using VelnoLin.Presentation.PatientManagement.PatientFilter.ViewModel;
using VelnoLin.Resources;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Globalisation;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Reflection;
using VelnoLin.Tools.Synchronization;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel.IPatientListViewModel, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        private async Task LoadAttendingDoctorsAsync(bool force)
        {
            if (_attendingDoctors == null || force)
            {
                // Snapshot the previous fetch before the field is replaced, so the diff below
                // compares old against new; on first load it is empty.
                var oldList = _attendingDoctors?.ToArray() ?? new IUserModel[0];
                var newList = (await _userManager.GetAttendingDoctorsAsync(CancellationToken.None).ConfigureAwait(false)).ToArray();

                _attendingDoctors = newList;

                if (AttendingDoctors == null)
                {
                    // The first item has no model or Guid, a combined "all" caption and an order
                    // text of a single space; doctors follow in fetch order.
                    AttendingDoctors = new ThreadDecoupledObservableCollection<PatientListAttendingDoctorCollectionItemViewModel>(
                        new PatientListAttendingDoctorCollectionItemViewModel(null, null, BasicResources.All + " " + BasicResources.PermanentDentists, " ", string.Empty)
                            .AsEnumerable()
                            .Concat(_attendingDoctors?.Select(model => new PatientListAttendingDoctorCollectionItemViewModel(model)) ?? new PatientListAttendingDoctorCollectionItemViewModel[0]));
                    NotifyPropertyChanged(nameof(AttendingDoctors));
                }
                else
                {
                    // Diff by Guid: with old {A,B} and new {B,C}, A's existing item is removed and
                    // disposed, C gets a new item, and B's item is kept as is.
                    var removedDoctors = oldList.Where(model => newList.All(nM => nM.Guid != model.Guid)).Select(GetAttendingDoctorByGuid).ToArray();
                    var addedDoctors = newList.Where(model => oldList.All(oM => oM.Guid != model.Guid)).Select(model => new PatientListAttendingDoctorCollectionItemViewModel(model)).ToArray();
                    removedDoctors.ForEach(viewModel =>
                        {
                            AttendingDoctors!.Remove(viewModel!);
                            viewModel!.Dispose();
                        }
                    );
                    AttendingDoctors!.Where(viewModel => viewModel.Guid != null).ForEach(viewModel => viewModel.PropertyChanged -= ViewModelOnPropertyChanged);
                    AttendingDoctors!.AddRange(addedDoctors);
                }
            }

            // Runs even when nothing was fetched, so the collection stays ordinally sorted after
            // every call.
            AttendingDoctors!.Sort((x, y) => string.CompareOrdinal(x.OrderText, y.OrderText));
        }

        private async Task<int> EstimateIndexOfPatientInListAsync(IPatientModel? patient, CancellationToken cancellationToken)
        {
            // A null patient yields -1 without querying the provider.
            if (patient == null) return -1;

            var number = await _dataProvider.GetIndexOfItemAsync(patient, cancellationToken).ConfigureAwait(false);
            // With offset 20 and size 10, index 25 returns 20 so the view need not scroll; index
            // 40 returns 40; a negative index returns -1.
            if (number >= ViewportOffset && number < ViewportOffset + ViewportSize) return ViewportOffset;
            return number < 0 ? -1 : number;
        }
    }
}

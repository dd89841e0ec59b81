/*
 * Holds the patient list view model's selection notification, attending-doctor list upkeep, filter
 * and sort handoff to the data provider, and startup. InitializeAsync subscribes to HIPAA
 * configuration changes (only when HIPAA applies) and to user-list changes, then loads the list
 * configuration, all inside a configure block. FilterChangedAsync pushes the current search text
 * and the configured sort into the data provider.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Presentation.PatientManagement.Contracts.Configuration;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Virtualization;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        private async Task SelectedPatientChangedAsync(CancellationToken ctx)
        {
            // Passes both the new and the previous selection, so handlers can react to the
            // transition; nothing is awaited, so the task completes synchronously.
            Events.SelectedPatientChanged(this, new SelectedPatientChangedEventArgs(_selectedPatient, _previousSelectedPatient));
        }

        /// <summary>
        /// Single throws when no item, or more than one item, wraps the given model.
        /// </summary>
        private PatientListAttendingDoctorCollectionItemViewModel GetAttendingDoctorViewModel(IUserModel model) => AttendingDoctors.Single(m => m.Model == model);

        private void RemoveAttendingDoctorCollectionItemViewModel(PatientListAttendingDoctorCollectionItemViewModel viewModel)
        {
            AttendingDoctors.Remove(viewModel);
        }

        private void UpdateAttendingDoctorCollectionItemViewModel(PatientListAttendingDoctorCollectionItemViewModel viewModel)
        {
            // Refreshes the item from the _attendingDoctors entry with the same Guid; Single
            // throws if that Guid is missing or duplicated.
            viewModel.Update(_attendingDoctors.Single(m => m.Guid == viewModel.Guid));
        }

        private async Task FilterChangedAsync(CancellationToken ctx)
        {
            // Without a data provider the filter change is dropped.
            if (_dataProvider != null)
            {
                _dataProvider.FilterInfo = new FilterInfo
                {
                    SearchText = SearchText,
                };

                // With no configured sort info, Column becomes null and Direction falls back to
                // Ascending.
                _dataProvider.SortInfo = new SortInfo
                {
                    Column = _configurationViewModel.SortInfo?.Column,
                    Direction = _configurationViewModel.SortInfo?.Direction ?? ListSortDirection.Ascending,
                };
            }
        }

        private async Task InitializeAsync(Boolean applyHipaa, CancellationToken cancellationToken, String viewClass)
        {
            _applyHipaa = applyHipaa;

            using (ConfigureBlock(true))
            {
                if (_applyHipaa)
                {
                    await _eventSubscriptions.SubscribeAsync<HipaaConfigurationChangedEvent, HipaaConfigurationChangedEventArgs>(OnHipaaConfigurationChanged, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

                    // HIPAA settings are fetched and applied before the user-list subscription and
                    // configuration load.
                    _configurationViewModel.ApplyHipaaConfiguration(await _hipaaConfigurationGateway.GetHipaaConfigurationAsync(cancellationToken).ConfigureAwait(true));
                }

                await _eventSubscriptions.SubscribeAsync<UserListChangedEvent, UserListChangedEventArgs>(OnAttendingDoctorsChanged, cancellationToken, FenterixThreadOption.BackgroundThread).ConfigureAwait(false);

                // Must be set before LoadConfigurationAsync on the next line.
                _configurationViewModel.ViewClassIdentifier = viewClass;
                await _configurationViewModel.LoadConfigurationAsync(cancellationToken).ConfigureAwait(true);

                // Reached only if every await succeeds; cancellation or an exception leaves
                // IsInitialized false.
                IsInitialized = true;
            }
        }
    }
}

/*
 * Lets UI automation clients drive and inspect the patient list through the Value pattern, using
 * JSON text both ways. Writing a value parses a command envelope and dispatches on its command id
 * to selection, sorting, filtering or refresh on the owning control, blocking until the async work
 * finishes. Reading the value builds a status snapshot from the view model: readiness,
 * constraints, sort, viewport, counts, dentists and the selected patient. All other patterns are
 * served by the peers of the control's list view and search box.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.PatientList.View.Automation.Contracts;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.JsonConverters;
using VelnoLin.Tools.Extensions.Query;
using Newtonsoft.Json;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View.Automation
{
    /// <summary>
    /// Automation peer for the patient list control: answers Value requests itself and forwards
    /// other pattern requests to its child peers.
    /// </summary>
    internal class PatientListAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Peers for the owner's list view and search box, obtained once at construction;
        /// GetPattern forwards pattern requests to them.
        /// </summary>
        AutomationPeer   _listViewAutomationPeer;
        AutomationPeer   _searchTextBoxAutomationPeer;

        #region Construction/Destruction
        public PatientListAutomationPeer(PatientList owner)
            : base(owner)
        {
            _listViewAutomationPeer   = ListViewAutomationPeer.CreatePeerForElement(owner.ListView);
            _searchTextBoxAutomationPeer    = TextBoxAutomationPeer.CreatePeerForElement(owner.SearchTextBox);
        }
        #endregion

        #region AutomationPeer Members
        protected override string GetClassNameCore()
        {
            return "PatientList";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// A new ValueProvider is built on every Value request, so it keeps no state beyond the
        /// owner reference. Text comes from the search box peer. Every other pattern, including
        /// ones the list view does not support, falls through to the list view peer.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Value)
                return new ValueProvider((PatientList) Owner);

            if (patternInterface == PatternInterface.Text)
                return _searchTextBoxAutomationPeer.GetPattern(patternInterface);

            return _listViewAutomationPeer.GetPattern(patternInterface);
        }
        #endregion
        #region Classes
        /// <summary>
        /// Implements the JSON command/status channel. Every write parses the string once to read
        /// the command id, then again to read the typed parameter.
        /// </summary>
        private class ValueProvider : IValueProvider
        {
            #region Fields
            object         _owner;
            #endregion

            #region Construction/Destruction
            public ValueProvider(PatientList owner)
            {
                _owner = owner;
            }
            #endregion

            #region IValueProvider Members

            /// <summary>
            /// Unknown command ids fall out of the switch and do nothing. Async calls are awaited
            /// with Wait() or Result, so the caller blocks until the work completes.
            /// </summary>
            public void SetValue(string value)
            {
                var patientListCommandDto = JsonConvert.DeserializeObject<PatientListCommandDto>(value);

                switch (patientListCommandDto.Command)
                {
                    case PatientListCommandId.SelectPatientByIndex:
                        var byIndex = this.GetParameter<SelectPatientByIndexCommandParameterDto>(ref value);
                        ((PatientList) _owner).SelectPatientAsync(byIndex.Index, byIndex.ScrollToSelection, default(CancellationToken)).Wait();
                        return;

                    case PatientListCommandId.SelectPatientByGuid:
                        var byGuid = this.GetParameter<SelectPatientByGuidCommandParameterDto>(ref value);

                        // Looks the patient up by Guid; a missing patient, or one excluded by the
                        // current filter, leaves the selection as it is, with no error.
                        var patientByGuid = ((PatientList) _owner).ViewModel.DataProvider.GetItemByGuidAsync(byGuid.Guid, default(CancellationToken)).Result;

                        if (patientByGuid == null)
                            return;

                        // Selection is restricted to patients that belong to the current view, so
                        // a patient hidden by the search text or dentist filter is never selected.
                        if (!((PatientList) _owner).ViewModel.DataProvider.IsPartOfView(patientByGuid))
                            return;

                        ((PatientList) _owner).SelectPatientAsync(patientByGuid, false, byGuid.ScrollToSelection, default(CancellationToken)).Wait();
                        return;

                    case PatientListCommandId.SelectPatientByData:
                        var byData = this.GetParameter<SelectPatientByDataCommandParameterDto>(ref value);

                        // Builds an AND query from the fields the client supplied. For example, a
                        // patient with only LastName and BirthDate set yields two entries, and the
                        // other columns are not constrained.
                        var query       = new AndQueryList();

                        AddQueryParameter("Guid", byData.Patient.Guid, ref query);
                        AddQueryParameter("FirstName", byData.Patient.FirstName, ref query);
                        AddQueryParameter("LastName", byData.Patient.LastName, ref query);
                        AddQueryParameter("CardId", byData.Patient.CardId, ref query);
                        AddQueryParameter("BirthDate", byData.Patient.BirthDate, ref query);
                        AddQueryParameter("LatestMediaDate", byData.Patient.LatestMediaDate, ref query);
                        AddQueryParameter("IsDeleted", byData.Patient.IsDeleted, ref query);
                        AddQueryParameter("IsCardIdExternal", byData.Patient.IsCardIdExternal, ref query);
                        // The dentist is resolved to its integer key. If no dentist was given, or
                        // none matches, the id is null and AddQueryParameter leaves it out, so the
                        // search runs without a dentist constraint.
                        AddQueryParameter("AttendingDoctorId", GetAttendingDoctorId(byData.Patient.Dentist, ref value), ref query);

                        // Only the first match is requested. That item is then reloaded by Guid
                        // and checked against the view before it is selected, the same as the Guid
                        // command.
                        var foundPatient = (((PatientList) _owner).ViewModel.DataProvider.FindItemsByQueryInViewAsync(query, 1, default(CancellationToken)).Result).FirstOrDefault();

                        if (foundPatient == null)
                            return;

                        var patientByData = ((PatientList) _owner).ViewModel.DataProvider.GetItemByGuidAsync(foundPatient.Guid, default(CancellationToken)).Result;

                        if (patientByData == null)
                            return;

                        if (!((PatientList) _owner).ViewModel.DataProvider.IsPartOfView(patientByData))
                            return;

                        ((PatientList) _owner).SelectPatientAsync(patientByData, false, byData.ScrollToSelection, default(CancellationToken)).Wait();
                        return;

                    case PatientListCommandId.SetSort:
                        var sort = this.GetParameter<SetSortCommandParameterDto>(ref value);
                        ((PatientList) _owner).ViewModel.SortColumn = sort.Column;
                        ((PatientList) _owner).ViewModel.SortDirection = sort.Direction;
                        return;

                    // A null or unmatched dentist sets AttendingDoctor to null, which replaces any
                    // dentist filter that was there before.
                    case PatientListCommandId.SetConstraint:
                        var constraint = this.GetParameter<SetConstraintCommandParameterDto>(ref value);

                        ((PatientList) _owner).ViewModel.SearchText = constraint.Text;
                        ((PatientList) _owner).ViewModel.AttendingDoctor = GetAttendingDoctorGuid(constraint.Dentist, ref value);

                        return;

                    case PatientListCommandId.Refresh:
                        ((PatientList) _owner).RefreshAsync(false, true).RunObserved(true).Wait(250);
                        return;
                }
            }

            /// <summary>
            /// Returns null until the control has a view model; otherwise serializes a fresh
            /// snapshot on every read.
            /// </summary>
            public string Value
            {
                get
                {
                    var viewModel       = ((PatientList) _owner).ViewModel;

                    if (viewModel == null)
                        return null;

                    var selectedPatient = (IPatientModel) ((PatientList) _owner).SelectedPatient;
                    var isReady         = !viewModel.NeedRefresh;

                    // Readiness requires no pending refresh and a loaded value in every slot of
                    // the viewport. For example, offset 20 and size 10 checks slots 20 to 29, and
                    // one null slot makes IsBusy true.
                    for (var i = viewModel.ViewportOffset; i < viewModel.ViewportOffset + viewModel.ViewportSize; i++)
                        isReady = isReady && (viewModel.VirtualizedCollection[i].Value != null);

                    // DentistConstraint ignores doctors with a null Guid, so a cleared (null)
                    // filter does not match such an entry and is reported as null.
                    var patientListStatusDto     = new PatientListStatusDto
                                                      {
                                                          IsBusy               = !isReady,
                                                          TextConstraint       = viewModel.SearchText,
                                                          DentistConstraint    = ToDentistDto(viewModel.AttendingDoctors.FirstOrDefault(item => (item.Guid != null) && (viewModel.AttendingDoctor == item.Guid))),
                                                          SortColumn           = viewModel.SortColumn,
                                                          SortDirection        = viewModel.SortDirection,

                                                          ViewportOffset       = viewModel.ViewportOffset,
                                                          ViewportSize         = viewModel.ViewportSize,
                                                          PatientCount         = viewModel.VirtualizedCollection.Cache.TotalAvailableCount,

                                                          AvailableDentists    = viewModel.AttendingDoctors.Select(ToDentistDto).ToArray()
                                                      };

                    // The displayed fields pass through ValueFor, so a column hidden in the grid
                    // configuration is reported as a default value rather than the patient's data.
                    if (selectedPatient != null)
                    {
                        var attendingDoctor = selectedPatient.TryGetAttendingDoctor();

                        patientListStatusDto.SelectedPatient = new PatientEntryDto
                                                                   {
                                                                       Guid          = selectedPatient.Guid,
                                                                       FirstName     = ValueFor(viewModel.ConfigurationViewModel.FirstNameColumn, selectedPatient.FirstName),
                                                                       LastName      = ValueFor(viewModel.ConfigurationViewModel.LastNameColumn, selectedPatient.LastName),
                                                                       CardId        = ValueFor(viewModel.ConfigurationViewModel.CardIdColumn, selectedPatient.CardId),
                                                                       BirthDate     = ValueFor(viewModel.ConfigurationViewModel.BirthDateColumn, selectedPatient.BirthDate),
                                                                       LatestMediaDate = ValueFor(viewModel.ConfigurationViewModel.LatestMediaDateColumn, selectedPatient.LatestMediaDate),
                                                                       IsDeleted     = selectedPatient.IsDeleted,
                                                                       IsCardIdExternal = selectedPatient.IsCardIdExternal,

                                                                       Dentist       = attendingDoctor != null ?
                                                                                       new DentistDto
                                                                                           {
                                                                                               Guid     = attendingDoctor.Guid,
                                                                                               FullName = attendingDoctor.FullName
                                                                                           } : null
                                                                   };
                    }

                    var result = patientListStatusDto.ToJsonString(true);

                    return result;
                }
            }

            /// <summary>
            /// Returning false tells automation clients that SetValue may be called.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }
            #endregion

            #region Query
            /// <summary>
            /// Skips null values so that a missing field adds no condition; for nullable value
            /// types this also drops unset fields.
            /// </summary>
            private void AddQueryParameter<T>(string column, T columnValue, ref AndQueryList query)
            {
                if (columnValue != null)
                    query.AddQueryEntry(column, columnValue);
            }
            #endregion

            #region Dentists
            /// <summary>
            /// Guid and FullName in the DTO act as optional filters: a null field matches any
            /// doctor, and the first match wins. A DTO with both fields null therefore resolves to
            /// the first doctor in the collection, not to no doctor.
            /// </summary>
            private int? GetAttendingDoctorId(DentistDto dentist, ref string value)
            {
                if (dentist == null)
                    return null;

                return ((PatientList) _owner).ViewModel.AttendingDoctors.FirstOrDefault(item => ((dentist.Guid == null) || (item.Guid == dentist.Guid)) && ((dentist.FullName == null) || (dentist.FullName == item.DisplayName)))?.Key;
            }

            /// <summary>
            /// Uses the same matching rule as GetAttendingDoctorId but returns the doctor's Guid,
            /// which SetConstraint assigns as the view model's filter.
            /// </summary>
            private Guid? GetAttendingDoctorGuid(DentistDto dentist, ref string value)
            {
                if (dentist == null)
                    return null;

                return ((PatientList) _owner).ViewModel.AttendingDoctors.FirstOrDefault(item => ((dentist.Guid == null) || (item.Guid == dentist.Guid)) && ((dentist.FullName == null) || (dentist.FullName == item.DisplayName)))?.Guid;
            }
            #endregion

            #region Parameters
            /// <summary>
            /// Re-reads the whole command string as the generic envelope and returns only its typed
            /// Parameter.
            /// </summary>
            private TParameter GetParameter<TParameter>(ref string value)
            {
                return JsonConvert.DeserializeObject<PatientListCommandDto<TParameter>>(value).Parameter;
            }
            #endregion

            #region DTO Creation, Value Convert
            /// <summary>
            /// Maps null to null, so a missing doctor becomes a null DentistConstraint; it is also
            /// used for each entry of AvailableDentists.
            /// </summary>
            private DentistDto ToDentistDto(PatientListAttendingDoctorCollectionItemViewModel item)
            {
                if (item == null)
                    return null;

                return new DentistDto
                           {
                               Guid     = item.Guid,
                               FullName = item.DisplayName
                           };
            }

            /// <summary>
            /// Hidden columns return hiddenValue even when content exists; visible columns return
            /// content, or nullValue when content is null. Callers here pass neither fallback, so a
            /// hidden column and a missing value both serialize as the type's default.
            /// </summary>
            private T ValueFor<T>(PatientListGridColumnConfigurationViewModel column, T content, T hiddenValue = default(T), T nullValue = default(T))
            {
                if (!column.IsVisible)
                    return hiddenValue;

                if (content != null)
                    return content;

                return nullValue;
            }
            #endregion
        }
        #endregion
    }
}

/*
 * Code-behind for the raw data deletion view. It takes its view model through ViewModel, which
 * also becomes the DataContext and reports Frequency changes that decide which schedule box is
 * shown. Each time the control becomes visible it reloads the configuration. It starts an
 * immediate deletion for a clicked category row and clears the notification text four seconds
 * later on a separate thread. Edits and validation errors are written into the model's content.
 * ViewModel must be set before the control becomes visible or any handler runs, because every
 * handler dereferences it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.RawDataEraser.Client.ViewInterfaces;

namespace Evvovik.RawDataEraser.Client
{
    using Evvovik.RawDataEraser.Resources.Properties;

    /// <summary>
    /// Interaction logic for DeleteRawDataView.xaml
    /// </summary>
    public partial class DeleteRawDataView : IDeleteRawDataView
    {
        private IDeleteRawDataViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteRawDataView"/> class.
        /// </summary>
        public DeleteRawDataView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the DeleteRawData view model.
        /// </summary>
        public IDeleteRawDataViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }

            set
            {
                // The value is checked before the field, the subscription and the DataContext are
                // changed.
                Assertion.NotNull(value, () => value);

                _viewModel = value;
                // This subscription is what drives schedule box visibility; without it, changing
                // Frequency would leave the boxes as they were.
                _viewModel.PropertyChanged += OnDeleteRawDataViewModel_PropertyChanged;
                DataContext = value;
            }
        }

        private void OnDeleteRawDataViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender == null || e == null)
            {
                return;
            }

            // Every other property name is ignored.
            if (e.PropertyName == "Frequency")
            {
                ShowSpecificOptions();
            }
        }

        private void ShowSpecificOptions()
        {
            // At most one box is visible. For example, Weekly shows only ScheduleBox_Weekly, and
            // any value outside the three cases hides all of them. Hidden keeps each box's layout
            // space, so the surrounding layout does not shift.
            switch (_viewModel.Frequency)
            {
                case ServiceContracts.DeletionInterval.Daily:
                    ScheduleBox_Daily.Visibility = Visibility.Visible;
                    ScheduleBox_Weekly.Visibility = Visibility.Hidden;
                    ScheduleBox_Monthly.Visibility = Visibility.Hidden;
                    break;
                case ServiceContracts.DeletionInterval.Weekly:
                    ScheduleBox_Daily.Visibility = Visibility.Hidden;
                    ScheduleBox_Weekly.Visibility = Visibility.Visible;
                    ScheduleBox_Monthly.Visibility = Visibility.Hidden;
                    break;
                case ServiceContracts.DeletionInterval.Monthly:
                    ScheduleBox_Daily.Visibility = Visibility.Hidden;
                    ScheduleBox_Weekly.Visibility = Visibility.Hidden;
                    ScheduleBox_Monthly.Visibility = Visibility.Visible;
                    break;
                default:
                    ScheduleBox_Daily.Visibility = Visibility.Hidden;
                    ScheduleBox_Weekly.Visibility = Visibility.Hidden;
                    ScheduleBox_Monthly.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible acts: the DataContext is set again and the configuration
            // reloaded each time. Becoming hidden does nothing.
            if (IsVisible)
            {
                DataContext = ViewModel;
                ViewModel.LoadConfiguration();
            }
        }

        private void DeleteNow_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender == null)
            {
                return;
            }

            // Only a Button whose CommandParameter is a RawDataCategoryDatagramViewModel goes on;
            // anything else returns silently.
            if (!(sender is Button)) return;

            var clickedButton = (Button)sender;

            if (!(clickedButton.CommandParameter is RawDataCategoryDatagramViewModel)) return;

            var rdcViewModel = (RawDataCategoryDatagramViewModel)clickedButton.CommandParameter;

            if (rdcViewModel != null)
            {
                // The deletion is requested by the row's Guid, and the notification is set right
                // after the request returns.
                ViewModel.DeleteRawDataNow(rdcViewModel.Guid);
                ViewModel.GlobalInfoString = Evvovik.RawDataEraser.Resources.Properties.Resources.Config_DeleteRawDataDeleteNotification;
                // Each click starts its own thread. With two clicks two seconds apart, the first
                // thread clears the message about two seconds after the second click.
                var infoThread = new Thread(NotificationTimer);
                infoThread.Start();
            }
        }

        private void NotificationTimer(object sender)
        {
            // Sleeping blocks only this worker thread, so the UI stays responsive during the four
            // seconds.
            Thread.Sleep(4000);
            ViewModel.GlobalInfoString = String.Empty;
        }

        /// <summary>
        /// An edit of a category's enabling or retention marks the page modified, so that the settings save it.
        /// </summary>
        private void OnCategoryEdited(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            ViewModel.Model.Content.IsModified = true;
        }

#pragma warning disable RCS1163, IDE0060

        [SuppressMessage("Style", "IDE0060:Nicht verwendete Parameter entfernen", Justification = "Keeps method signature")]
        [SuppressMessage("Major Code Smell", "S1172:Unused method parameters should be removed", Justification = "Keeps method signature")]
        private void InputRepeatTime_OnError(object sender, ValidationErrorEventArgs e)
        {
            // An Added error stores a non-empty marker and a Removed error stores an empty string;
            // other actions leave ValidationError unchanged.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                ViewModel.Model.Content.ValidationError = "Error";
            }

            if (e.Action == ValidationErrorEventAction.Removed)
            {
                ViewModel.Model.Content.ValidationError = string.Empty;
            }
        }
    }
}

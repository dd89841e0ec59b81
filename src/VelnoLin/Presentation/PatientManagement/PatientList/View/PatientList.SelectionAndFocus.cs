using System;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    public partial class PatientList : UserControl
    {
        #region Event Handling

        /// <summary>
        /// Places the SelectedItem into the current selection so that the selections from Search and ListView are synchron.
        /// </summary>
        private void UpdateSelectedPatient()
        {
            // The cast throws if the view model's selection is not an IPatientModel.
            SelectedPatient = (IPatientModel)ViewModel.SelectedPatient;
        }

        /// <summary>
        /// Scrolls the list back to the offset stored in the view model.
        /// </summary>
        private void ScrollToViewportOffset()
        {
            // Without a panel or scroll owner, for instance before the list is laid out, the
            // stored offset is not applied.
            if (_panel?.ScrollOwner is not { } scrollViewer) return;

            scrollViewer.ScrollToVerticalOffset(ViewModel.ViewportOffset);
        }

        private void OpenAttendingDoctorDropDown()
        {
            // A hidden combo box is left closed.
            if (cmbAttendingDoctor.IsVisible)
            {
                cmbAttendingDoctor.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Moves the keyboard focus according to the given behaviour, unless the attending doctor dropdown is open.
        /// </summary>
        private bool ApplyFocus(FocusBehaviour focusBehaviour)
        {
            // While the dropdown is open, focus stays there so the picker is not closed; false
            // tells the caller nothing was moved.
            if (cmbAttendingDoctor.IsDropDownOpen)
            {
                return false;
            }

            switch (focusBehaviour)
            {
                case FocusBehaviour.None:
                    return true;

                case FocusBehaviour.FocusSearch:
                    return FocusSearchBox();

                case FocusBehaviour.FocusList:
                    return FocusListView();

                case FocusBehaviour.Parent:
                    return FocusParent();

                // Focus is first moved to the parent and then cleared, so no element inside this
                // list keeps keyboard focus.
                case FocusBehaviour.AutoFocus:
                    FocusParent();
                    Keyboard.ClearFocus();
                    return true;

                default:
                    throw new NotSupportedException($"{nameof(FocusBehaviour)}.{focusBehaviour} is not supported");
            }
        }

        /// <summary>
        /// Lets auto-repeated keys through only once per given interval; repeats within the interval are handled.
        /// </summary>
        /// <param name="milliseconds">The amount of milliseconds to wait.</param>
        /// <param name="eventArgs">The key event.</param>
        private void AllowKeyboardAutoRepeatAndHandle(int milliseconds, KeyEventArgs eventArgs)
        {
            // Only auto-repeat is throttled; the initial key press always passes and never touches
            // the watch.
            if (!eventArgs.IsRepeat) return;

            // The first repeat after a pause starts the watch and passes; later repeats pass only
            // once the interval has elapsed, e.g. with 200 ms a key repeating every 33 ms gets
            // through about every sixth event.
            if (_keyRepetitionRetardationWatch.IsRunning && _keyRepetitionRetardationWatch.ElapsedMilliseconds < milliseconds)
            {
                eventArgs.Handled = true;
                return;
            }

            _keyRepetitionRetardationWatch.Restart();
        }

        #endregion
    }
}

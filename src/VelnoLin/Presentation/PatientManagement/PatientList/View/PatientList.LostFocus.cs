/*
 * Clears the shared grid highlight when the patient list loses keyboard focus, and starts a
 * patient selection on the view model while ignoring cancellation of that request.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Entities;
using VelnoLin.Globalization.Resources;
using VelnoLin.Presentation.Common.Contracts.ViewModel.ModelsEnums;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel.Modal;
using VelnoLin.Tools.Hooks;
using VelnoLin.Tools.Lifecycle;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Tasks;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using Task = System.Threading.Tasks.Task;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
    /// <summary>
    /// Logique d'interaction pour PatientList.xaml
    /// </summary>
    public partial class PatientList : UserControl
    {
        #region Lifecycle & Hooks
        /// <summary>
        /// The shared highlighted entry is reset to null so no row stays highlighted after keyboard
        /// focus leaves.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            DataGridHelper.Instance.HighlightedCore = null;
        }
        #endregion

        private sealed partial class s
        {
            /// <summary>
            /// Being async void, callers cannot await it, so cancellation is absorbed here instead
            /// of reaching them.
            /// </summary>
            internal async void SelectItem()
            {
                try
                {
                    // The second argument is 0 when item.Value is set and 250 when it is null;
                    // ConfigureAwait(false) lets the continuation run off the captured context.
                    await ew.ViewModel.SelectPatientAsync(item.Index, item.Value != null ? 0 : 250, false, default(CancellationToken)).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }
    }
}

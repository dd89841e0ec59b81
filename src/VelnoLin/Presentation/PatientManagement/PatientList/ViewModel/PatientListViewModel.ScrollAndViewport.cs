/*
 * Handles selection and scrolling for the patient list. Selection changes run through
 * _selectionChangeOperation with an optional delay. Scroll and viewport events both run their work
 * through the shared _scrollOperation. Afterwards, each handler raises the ViewportOffset change
 * and applies viewport changes, unless IsConfiguring is set.
 */
using VelnoLin.Business.Contracts;
using VelnoLin.Common.Enums;
using VelnoLin.Common.Interfaces;
using VelnoLin.Common.Interfaces.Revision;
using VelnoLin.Data;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Extensions;
using VelnoLin.Extensions;
using VelnoLin.Presentation.PatientManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Resources;
using VelnoLin.Tools;
using VelnoLin.Tools.Contracts;
using VelnoLin.Tools.Dispatching;
using VelnoLin.Tools.Operations;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
    public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
    {
        public async Task SetSelectedItemAsync(int index, bool scrollToSelection = false, int delay = 0, CancellationToken cancellationToken = default)
        {
            await _selectionChangeOperation.ExecuteAsync(async _ =>
            {
                // The index is assigned before the wait, so only ScrollToSelection is held back
                // until configuration ends.
                SelectedItemIndex = index;
                
                // Spins with an empty body until IsConfiguring reads false, so the flag has to be
                // cleared outside this operation.
                while (IsConfiguring)
                {
                }

                ScrollToSelection = scrollToSelection;
            }, delay, cancellationToken).ConfigureAwait(false);
        }
        
        private async Task OnScroll(CancellationToken cancellationToken)
        {
            // OnDisplaySlice shares _scrollOperation with OnViewportChanged's work.
            await _scrollOperation.ExecuteAsync(OnDisplaySlice, cancellationToken).ConfigureAwait(false);

            // The flag is read after the operation completes, so configuration that starts
            // meanwhile still suppresses the notification.
            if (IsConfiguring)
                return;

            NotifyPropertyChanged(nameof(ViewportOffset));

            await ApplyViewportChangesAsync(cancellationToken).ConfigureAwait(false);
        }

        private async Task OnViewportChanged(CancellationToken cancellationToken)
        {
            // Same sequence as OnScroll, but runs OnUpdateViewport instead of OnDisplaySlice.
            await _scrollOperation.ExecuteAsync(OnUpdateViewport, cancellationToken).ConfigureAwait(false);

            if (IsConfiguring)
                return;

            NotifyPropertyChanged(nameof(ViewportOffset));

            await ApplyViewportChangesAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}

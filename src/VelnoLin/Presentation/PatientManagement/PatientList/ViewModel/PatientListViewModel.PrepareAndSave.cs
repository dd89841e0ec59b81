using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;

/// <summary>
/// View model for the patient list.
/// </summary>
public sealed partial class PatientListViewModel : IPatientListViewModel
{
    /// <summary>
    /// Returns false only when preparation was cancelled; a deferred preparation still counts as
    /// success.
    /// </summary>
    private async Task<bool> PreparePatientListAsync(
        bool invalidate,
        bool silent,
        NavigationBehaviourRequestReason reason,
        ScrollBehaviour desiredScrollBehaviour)
    {
        // Preparation is deferred while the list is hidden or being configured.
        if (IsHidden || IsConfiguring)
        {
            // Flags the list so the deferred preparation can be run once it is shown or
            // configuration ends.
            NeedRefresh = true;
            return true;
        }

        try
        {
            await PrepareForViewOperationAsync(invalidate, silent, reason, desiredScrollBehaviour, default).ConfigureAwait(false);

            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    /// <summary>
    /// Stores the viewport offset needed to bring the selected patient into view.
    /// </summary>
    /// <param name="ctx"><see cref="CancellationToken"/>.</param>
    private async Task BringSelectedPatientIntoViewAsync(CancellationToken ctx)
    {
        var offset = await GetViewportOffsetToBringIntoViewAsync(SelectedPatient, ctx).ConfigureAwait(false);
        // A negative offset is not stored, so the previous viewport offset stays in effect.
        if (offset >= 0)
            _viewportOffset = offset;
    }

    /// <summary>
    /// Saves the current list configuration without waiting for completion.
    /// </summary>
    private async void SaveConfiguration()
    {
        // The method is async void, so the catch stops a cancellation from escaping to the
        // synchronization context; other exceptions are not caught.
        try
        {
            if (ConfigurationViewModel is not null)
                await ConfigurationViewModel.SaveConfigurationAsync().ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }
}

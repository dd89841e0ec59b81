using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;

namespace VelnoLin.Business.MediaManagement
{
    public sealed partial class MediaManager : IMediaManager, IMediaManagerInternal, IDisposable
    {
        /// <summary>
        /// Event handlers must return void, hence async void; an exception escaping either await is
        /// not returned to the raiser and is raised on the captured context or the thread pool.
        /// </summary>
        private async void OnEvent_PatientRegistrationChanged(object sender,
            PatientRegistrationChangedEventArgs args)
        {
            // The cache is cleared before awaiting, so nothing cached for the previous patient is
            // served while the subscriptions are being switched.
            this.ResetCache();
            // Taken on the publisher's thread, so the patients are switched one at a time in the order of their events.
            using var _ = await _patientRelatedSubscriptions.AllocateMutexAsync(default).ConfigureAwait(false);
            await this.DeregisterFromPatientRelatedNotificationsAndEventsAsync(
                args.Previous).ConfigureAwait(false);

            // Runs only after deregistration completes, so the handlers for the old and the new
            // patient are never registered together.
            await this.RegisterForPatientRelatedNotificationsAndEventsAsync(args.Current).ConfigureAwait(false);
        }
    }
}

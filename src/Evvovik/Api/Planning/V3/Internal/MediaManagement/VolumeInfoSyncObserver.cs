/*
 * Watches one volume model and reports changes in its sync data to a callback on the UI
 * dispatcher. It keeps the last snapshot and compares each new snapshot against it on every
 * Updated event. The callback fires only when the values differ and the sync service is not in the
 * middle of a set. Dispose unsubscribes and clears the callback.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Planning.V3.MediaModelTypes;

namespace Evvovik.Api.Planning.V3.Internal.MediaManagement
{
    internal class VolumeInfoSyncObserver : IDisposable
    {
        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly IVolumeModel _source;
        private readonly VolumeInfoSyncService _volumeInfoSyncService;
        private Action<VolumeInfoSyncDataComplete> _dataChangedCallback;
        private VolumeInfoSyncDataComplete _lastData;

        public VolumeInfoSyncObserver(IUIDispatcherContext uiDispatcherContext, IVolumeModel source, Action<VolumeInfoSyncDataComplete> dataChangedCallback, VolumeInfoSyncService volumeInfoSyncService)
        {
            _uiDispatcherContext = uiDispatcherContext;
            _source = source;
            _dataChangedCallback = dataChangedCallback;
            _volumeInfoSyncService = volumeInfoSyncService;
            ((IMediaBaseModelInternal) source).Updated += OnVolumeUpdated;
            // The baseline is taken at construction, so only changes after that point are
            // reported.
            _lastData = VolumeInfoSyncService.GetData(source);
        }

        private void OnVolumeUpdated()
        {
            // Serializes overlapping Updated events so snapshots are compared and replaced one at
            // a time.
            lock (this)
            {
                var currentData = VolumeInfoSyncService.GetData(_source);

                if (!currentData.ValuesEquals(_lastData) && !_volumeInfoSyncService.IsSetInProgress)
                {
                    // The lambda captures this event's snapshot and reads the callback field only
                    // when it runs on the dispatcher.
                    _uiDispatcherContext.Invoke(() => _dataChangedCallback?.Invoke(currentData));
                }

                // The baseline advances even when the callback was suppressed, so a change made
                // while a set was in progress is never reported afterward.
                _lastData = currentData;
            }
        }

        public void Dispose()
        {
            ((IMediaBaseModelInternal) _source).Updated -= OnVolumeUpdated;
            // Clearing the callback makes a dispatch already queued do nothing instead of running.
            _dataChangedCallback = null;
        }
    }
}

using System;
using System.Windows;

namespace VelnoLin.Business.DeviceManagement.Contracts
{
    /// <summary>
    /// One acquisition with a device's own view: the view to show, the scan to start, and the release
    /// of the device when the acquisition ends. The device raises <see cref="GoBack"/> when the user
    /// leaves its view (for example after a load error).
    /// </summary>
    public class AcquisitionContext : IDisposable
    {
        private readonly Action _onDispose;
        private readonly Action _onScan;

        public AcquisitionContext(FrameworkElement view, Action onDispose, Action onScan)
        {
            View = view;
            _onDispose = onDispose;
            _onScan = onScan;
        }

        public event Action GoBack;

        public FrameworkElement View { get; }

        public void DoScan()
        {
            _onScan?.Invoke();
        }

        public void OnGoBack()
        {
            GoBack?.Invoke();
        }

        /// <summary>
        /// Releases the device through the device's own release action.
        /// </summary>
        public void Dispose()
        {
            _onDispose?.Invoke();
        }
    }
}

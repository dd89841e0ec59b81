/*
 * Shows one progress overlay view as this control's content on Activate, and clears it on Release.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.UserInput;

namespace VelnoLin.Shell.UserInput
{
    internal class ProgressViewHolder : ContentControl
    {
        private readonly IProgressOverlayView _view;

        public ProgressViewHolder(IProgressOverlayView view)
        {
            _view = view;
        }

        public void Activate()
        {
            Content = _view;
        }

        public void Release()
        {
            // The view is kept, so a later Activate shows the same instance again.
            Content = null;
        }
    }
}

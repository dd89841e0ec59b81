/*
 * Declares the lateral ceph layout view model. The constructor passes the layout, logger and
 * change listener unchanged to CephLayoutViewModel, so all frames and synchronization come from
 * that base class.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;


namespace Evvovik.Presentation.Imaging3D.Layouts
{
    internal class CephLateralLayoutViewModel : CephLayoutViewModel
    {
        public CephLateralLayoutViewModel(ICephLayout imaging3DLayout, ILoggerService loggerService, INotifyPropertyChangedListener notifyPropertyChangedListener) : base(imaging3DLayout, loggerService, notifyPropertyChangedListener)
        {
        }
    }
}

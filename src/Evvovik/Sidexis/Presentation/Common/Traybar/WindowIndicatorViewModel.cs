/*
 * Exposes one IWindowIndicatorModel through a Model property. Its setter passes the backing field,
 * the new value and a lambda naming the property to the base class's CompareSetRaiseProperty.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Traybar;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts.Traybar;

namespace Evvovik.Sidexis.Presentation.Common.Traybar
{
    public class WindowIndicatorViewModel : ViewModelBase, IWindowIndicatorViewModel
    {
        private IWindowIndicatorModel _model;
        public IWindowIndicatorModel Model
        {
            get { return _model; }
            set
            {
                CompareSetRaiseProperty(ref _model, value, () => Model);
            }
        }
    }
}

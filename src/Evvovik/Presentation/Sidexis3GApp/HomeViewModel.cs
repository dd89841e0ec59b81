using Evvovik.Business.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts;
using Evvovik.Presentation.Sidexis3GApp.Contracts.ProgressMessages;

namespace Evvovik.Presentation.Sidexis3GApp
{
    /// <summary>
    /// View model to provide data for IHomeView view
    /// </summary>
    public class HomeViewModel : VelnoLin.Presentation.Common.ViewModelBase, IHomeViewModel
    {
        /// <summary>
        /// Sets or gets the Sidexis3GAppModel.
        /// </summary>
        public ISidexis3GAppModel Model
        {
            get { return _model; }
            // Raises PropertyChanged only when the new model differs from the current one, and
            // null is allowed.
            set { CompareSetRaiseProperty(ref _model, value, () => Model); }
        }

        private ISidexis3GAppModel _model;
    }
}

using System.Linq.Expressions;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using Evvovik.Business.Sidexis3GApp.Contracts.Settings;
using Evvovik.Presentation.Sidexis3GApp.Contracts.Settings;
using Evvovik.Sidexis.Business.Common.Configuration;

namespace Sidexis3G.Settings
{
    /// <summary>
    /// Exposes the settings model to the settings view and adds two status strings that the view
    /// can bind to for error and info text.
    /// </summary>
    public class PresentationSettingsConfigViewModel : ViewModelBase, IPresentationSettingsConfigViewModel
    {
        private IPresentationSettingsConfigModel _model;
        private string _globalErrorString;
        private string _globalInfoString;

        public IPresentationSettingsConfigModel Model
        {
            get { return _model; }
            set
            {
                // A null model is rejected here because CephProjectionType dereferences _model
                // without any check.
                Assertion.NotNull(value, () => value);

                _model = value;
            }
        }

        /// <summary>
        /// Passes straight through to the model and raises no change notification, so bound views
        /// only see the value they wrote themselves.
        /// </summary>
        public CephProjectionType CephProjectionType
        {
            get { return _model.CephProjectionType; }
            set { _model.CephProjectionType = value; }
        }

        public string GlobalErrorString
        {
            get { return _globalErrorString; }
            set
            {
                _globalErrorString = value;
                RaisePropertyChanged<string>(() => GlobalErrorString);
            }
        }

        public string GlobalInfoString
        {
            get { return _globalInfoString; }
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged<string>(() => GlobalInfoString);
            }
        }
    }
}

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
                // A view binds before its view model gets the model, so it reads the stored type now.
                RaisePropertyChanged<CephProjectionType>(() => CephProjectionType);
            }
        }

        /// <summary>
        /// Passes straight through to the model; the Model setter tells of it once the model is set.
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

/*
 * Exposes the Anonymize flag of the e-mail export model. The injected listener re-raises the
 * model's Anonymize changes as changes to this view model's own property.
 */
using Evvovik.Presentation.Export.EMailExport.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace Evvovik.Presentation.Export.EMailExport
{
    public class EMailExportOptionsViewModel : ViewModelBase, IEMailExportOptionsViewModel
    {
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

        public EMailExportOptionsViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
        }

        public bool Anonymize
        {
            // Both accessors read through to Model, so Model must be set before binding.
            get { return Model.Anonymize; }
            set { Model.Anonymize = value; }
        }

        #region IEMailExportModel Model

        private IEMailExportModel _model;

        public IEMailExportModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    // Detaching the previous model stops its Anonymize changes from still raising
                    // notifications here.
                    _notifyPropertyChangedListener.Detach(_model);
                }
                _model = value;
                // Only Anonymize is watched, and any change to it on the model refreshes the bound
                // property.
                _notifyPropertyChangedListener.Attach(_model, x => x.Anonymize, () => { RaisePropertyChanged(() => Anonymize); });
            }
        }

        #endregion
    }
}

/*
 * Holds the media item that the diagnosis panel shows and signals a single callback when it is
 * replaced. Setting the same reference again is ignored, so listeners react only to a real change.
 */
using VelnoLin.Tools.Types;
using Evvovik.Presentation.Diagnosis.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary />
    public class DiagnosisModel : NotifyPropertyChangedBase, IDiagnosisModel
    {
        private IMediaBaseModel _currentMediaBaseModel;

        /// <inheritDoc/>
        public System.Action CurrentMediaBaseModelChanged { get; set; }

        /// <inheritDoc/>
        public IMediaBaseModel CurrentMediaBaseModel
        {
            get => _currentMediaBaseModel;
            set
            {
                // Compares references, so assigning the same instance does not reload findings.
                if (_currentMediaBaseModel == value)
                    return;
                _currentMediaBaseModel = value;
                CurrentMediaBaseModelChanged?.Invoke();
            }
        }
    }
}

using System.ComponentModel;

namespace Evvovik.Business.VolumeAdjustment.Contracts
{
    /// <summary>
    /// One volume adjustment session: the tilt head step and the panorama curve step, ended by confirm or cancel.
    /// </summary>
    public interface IVolumeAdjustmentScreenModel : INotifyPropertyChanged
    {
        IPanoramaCurveEditorModel PanoramaCurveEditorModel { get; }

        ITiltHeadModel TiltHeadModel { get; }

        void SwitchToTiltHead();

        void SwitchToPanoramaCurve();

        void OnConfirmCommand();

        void OnCancelCommand();
    }
}

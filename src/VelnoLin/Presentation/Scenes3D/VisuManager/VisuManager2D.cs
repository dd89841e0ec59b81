/*
 * Base for 2D visualisation managers. It owns a grayscale ramp transfer function and a
 * lookup-table provider built from it. Brightness, contrast, gamma and inversion changes are
 * pushed into the ramp, and subclasses set its window through SetWindow.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.VisuManager
{
    internal abstract class VisuManager2D
        : VisuManager
    {
        private readonly ITransferFuncLutProvider<uint> _transferFuncProvider;
        private readonly TFModelVolumeColorGrayScaleRamp _transferFunction;

        protected VisuManager2D()
        {
            // The ramp must exist before the provider below is built, because the provider reads
            // it through the TransferFunction property.
            _transferFunction = new TFModelVolumeColorGrayScaleRamp(0, ushort.MaxValue, 0, 0, 1, false);
            // The sampler has 1 << 16 = 65536 entries, one for each possible ushort value. Each
            // entry is mapped to a BGRA colour packed into a uint.
            _transferFuncProvider = TransferFuncLutProvider<uint>.Create(
                TransferFunction,
                new TransferFuncLutSampler(1 << 16),
                TransferFunctionMappers.ColorToUIntBGRA);
        }

        protected TFModelVolumeColorGrayScaleRamp TransferFunction => _transferFunction;

        protected ITransferFuncLutProvider<uint> TransferFunctionProvider => _transferFuncProvider;

        /// <summary>
        /// All four values are assigned before Update, so the ramp is refreshed once with a
        /// consistent set of settings.
        /// </summary>
        protected override void OnBCGIPChanged()
        {
            if (TransferFunction is not null)
            {
                TransferFunction.Brightness = Brightness;
                TransferFunction.Contrast = Contrast;
                TransferFunction.Gamma = Gamma;
                TransferFunction.ApplyInversion = ApplyInversion;
                TransferFunction.Update();
            }
        }

        internal abstract void SetWindow(GrayscaleAdjustment adjustment, bool isInEditMode);
    }
}

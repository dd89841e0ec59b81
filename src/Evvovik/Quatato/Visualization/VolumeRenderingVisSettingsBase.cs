/*
 * Base for volume rendering settings that owns a color transfer-function model, created from the
 * volume properties, and the lookup-table providers derived from it. Derived classes hook into the
 * bone presets after the base has done its part.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public abstract class VolumeRenderingVisSettingsBase
    {
        protected VolumeRenderingVisSettingsBase(VolumeDataProperties volumeProperties)
        {
            TFModelColor = new TFModelVolumeColorRendering(volumeProperties);
        }

        #region Construction

        public abstract void InvalidateTransferFunction();

        #endregion

        #region Public

        /// <summary>
        /// Shows bone and hides soft tissue. Then it builds a color lookup provider from a
        /// TransferFuncLutSampler(256) with BGRA uint mapping, clears the gradient provider and
        /// updates the model. Only after that does the derived class react.
        /// </summary>
        public void SetBoneRendering()
        {
            TFModelColor.BoneVisible = true;
            TFModelColor.SoftTissueVisible = false;
            SetColorOnlyTransferFunc();
            TFModelColor.Update();

            OnSetBoneRendering();
        }

        protected abstract void OnSetBoneRendering();

        /// <summary>
        /// Leaves the model and the providers untouched; everything is up to the derived class.
        /// </summary>
        public void SetBoneRenderingWithContours()
        {
            OnSetBoneRenderingWithContours();
        }

        protected abstract void OnSetBoneRenderingWithContours();

        /// <summary>
        /// Null until SetBoneRendering runs, since it is only assigned there.
        /// </summary>
        public ITransferFuncLutProvider<uint> LutProviderColor { get; private set; }

        public ITransferFuncLutProvider<uint> LutProviderGradients { get; private set; }

        #endregion

        #region Private

        private void SetColorOnlyTransferFunc()
        {
            LutProviderColor = TransferFuncLutProvider<uint>.Create(TFModelColor, new TransferFuncLutSampler(256), TransferFunctionMappers.ColorToUIntBGRA);
            LutProviderGradients = null;
        }

        public TFModelVolumeColorRendering TFModelColor { get; private set; }

        #endregion
    }
}

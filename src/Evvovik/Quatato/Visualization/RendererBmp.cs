/*
 * Draws a texture filled from a bitmap-backed scene model onto the model's rectangle, and loads a
 * brightness/contrast effect for the Direct3D device. Construction subscribes weak handlers to the
 * static device-reset events of RenderEngineDX, and it requires that the scene's engine is a
 * RenderEngineDX. Render creates the texture on first use and refills it only when this renderer's
 * state says it is stale or the model asks for a refresh. It then draws the texture with the
 * model's filters. Dispose(true) removes the reset handlers before it releases the texture and the
 * effect; Dispose(false) only releases them.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Weak;
using Evvovik.Quatato.Domain.Core;
using Evvovik.Quatato.Visualization.DX;

using System.Windows.Media.Media3D;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// renderer for oriented (from dicom) images.
    /// </summary>
    class RendererBmp : Renderer<Scene>
    {
        public RendererBmp(PriorityInfo prio, Scene scene, ISceneModelOrientedImageFromBitmap sceneModel) : base(prio, scene)
        {
            // If Create or an earlier step throws, finalize stays false and the finally block
            // releases the base class's resources; the exception still propagates to the caller.
            bool finalize = false;
            try
            {
                _sceneModel = sceneModel;
                // Starting as NotUpToDate makes the first Render fill the texture even when the
                // model does not ask for a refresh.
                _textureState = TextureInitializationState.NotUpToDate;

                Create();
                finalize = true;
            }
            finally
            {
                if (!finalize)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Runs only on the Dispose(true) path: it detaches both handler objects from the static
        /// engine events and then frees the texture and the effect through FinalDispose.
        /// </summary>
        private void DisposeManaged()
        {
            RenderEngineDX.OnBeforeDeviceReset -= (EventHandler)_onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset -= (EventHandler)_onAfterDeviceResetHandler;
            FinalDispose();
        }

        /// <summary>
        /// Each field is null-checked and then cleared, so a second call does nothing.
        /// </summary>
        private unsafe void FinalDispose()
        {
            _texture?.Dispose();
            _texture = null;
            _effect?.Dispose();
            _effect = null;
            // The technique pointer was obtained from the effect that was just disposed, so it is
            // cleared with it.
            _currentTechnique = null;
        }

        public override void OnRenderDeviceChanged()
        {
            base.OnRenderDeviceChanged();
        }

        /// <summary>
        /// Fills the engine's texture through the model's fill action when it is not up to date or the model asks
        /// for a refresh, and draws it over the model's rectangle.
        /// </summary>
        public override void Render()
        {
            // The texture is created lazily on the first Render, not in Create.
            if (_texture == null)
                _texture = MyScene.RenderDevice.Engine.CreateTexture2D();
            // _textureState only changes from NotUpToDate to UpToDate here, and nothing in this
            // class sets it back, so every later refill depends on the model's
            // TextureRefreshNeeded.
            if (_textureState == TextureInitializationState.NotUpToDate || _sceneModel.TextureRefreshNeeded)
            {
                _texture.SetData(_sceneModel.TextureInfo, _sceneModel.TextureFillAction);
                _textureState = TextureInitializationState.UpToDate;
            }
            // The rectangle and filters are read on every call, so a changed RenderRectangle takes
            // effect without refilling the texture.
            var rect = _sceneModel.RenderRectangle;
            MyScene.RenderDevice.Engine.RenderTexture2D(_texture, rect.P, rect.U, rect.V, _sceneModel.MagFilter, _sceneModel.MinFilter, _sceneModel.MipFilter);
        }


        /// <summary>
        /// Subscribes the reset handlers, checks the engine type, loads BrightnessContrast.fx and
        /// selects its brightness/contrast technique; it throws when the scene's engine is not a
        /// RenderEngineDX.
        /// </summary>
        protected virtual unsafe void Create()
        {
            // The handler objects are kept in fields so that DisposeManaged can remove the same
            // objects it added.
            _onBeforeDeviceResetHandler = new WeakEventHandler(BeforeDeviceReset);
            _onAfterDeviceResetHandler = new WeakEventHandler(AfterDeviceReset);

            RenderEngineDX.OnBeforeDeviceReset += (EventHandler)_onBeforeDeviceResetHandler;
            RenderEngineDX.OnAfterDeviceReset += (EventHandler)_onAfterDeviceResetHandler;

            // Only the type is checked here; the device pointer comes from the static
            // RenderEngineDX.D3DDevice.
            var renderDeviceConcrete = MyScene.RenderDevice.Engine as RenderEngineDX;
            if (renderDeviceConcrete == null)
            {
                throw new System.Exception("RendererBmp requires a RenderEngineDX");
            }

            IDirect3DDevice9*  pDevice = RenderEngineDX.D3DDevice;
            _device = pDevice;
            _currentTechnique = (BrightnessContrastTechnique*)null;
            var pFxEffect = new Effect(pDevice, "BrightnessContrast.fx");
            _effect = pFxEffect;
            var pTechnique = pFxEffect.GetBrightnessContrast();
            _currentTechnique = pTechnique;
            // The same technique is kept with its concrete type in _currentTechnique and set as
            // the effect's current technique through the base pointer type.
            _effect.CurrentTechnique = (TechniqueBase*)pTechnique;
        }

        /// <summary>
        /// Passes the engine's pre-reset notification to the effect; the null check covers calls
        /// that arrive after FinalDispose has cleared the effect.
        /// </summary>
        protected void BeforeDeviceReset(object sender, EventArgs args)
        {
            _effect?.OnLostDevice();
        }

        /// <summary>
        /// Passes the post-reset notification to the effect so it can restore what it gave up in
        /// BeforeDeviceReset.
        /// </summary>
        protected void AfterDeviceReset(object sender, EventArgs args)
        {
            _effect?.OnResetDevice();
        }

        protected unsafe IDirect3DDevice9* _device;
        protected Effect _effect;
        protected unsafe BrightnessContrastTechnique* _currentTechnique;
        private ISceneModelOrientedImageFromBitmap _sceneModel;
        private TextureInitializationState _textureState;
        private Texture2D _texture;
        private WeakEventHandler _onBeforeDeviceResetHandler;
        private WeakEventHandler _onAfterDeviceResetHandler;

        /// <summary>
        /// On the disposing path, the finally block makes base.Dispose(true) run even if the
        /// managed cleanup throws; the finalizer path skips the event removal and only frees the
        /// texture and the effect.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    FinalDispose();
                }
                finally
                {
                    base.Dispose(false);
                }
            }

        }
    }
}

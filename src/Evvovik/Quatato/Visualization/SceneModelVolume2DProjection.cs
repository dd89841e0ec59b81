/*
 * Base for 2D projection images of a volume scan. It builds a gamma transfer table at
 * construction, adds an image renderer on activation and serves the image through GetImage.
 * GetImage returns the cached image while the subclass reports it current and no regeneration is
 * forced. Otherwise it calls the subclass's synchronous or asynchronous generator.
 */
using Evvovik.Quatato.Domain;
using System;
using VelnoLin.Tools.CppCliLib;
using log4net;
using Evvovik.Quatato.Utilities;
using System.Windows.Media.Media3D;

namespace Evvovik.Quatato.Visualization
{
    public abstract class SceneModelVolume2DProjection<TScene> : SceneModelVolume2DImage<TScene> 
        where TScene : Scene
    {
        protected const double DefaultAdaptiveGamma = 0.3;
        protected const double ProjectionLutGamma = 4.0;

        private readonly object _getImageLock = new Object();
        protected double[] ProjectionTransferLut { get; set; }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SceneModelVolume2DParallelProjection));

        public abstract override OrientedRectangle RenderRectangle { get; }

        protected SceneModelVolume2DProjection(SceneModelConfig<TScene> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction, double relativeProjectionLutLowerCutoff) 
            : base(config, volume, transferFunction)
        {
            ComputeOnActivate = true;

            var tf = CreateTFModelPanoramaRays(volume.DataProperties, relativeProjectionLutLowerCutoff);
            // Sampled at 65536 points, with the identity as the value mapping.
            ProjectionTransferLut = TransferFuncLutProvider<double>.Create(tf, new TransferFuncLutSampler(65536), x => x).Lut;
        }

        protected static TFModelProjectionGamma CreateTFModelPanoramaRays(VolumeDataProperties dataProperties, double relativeProjectionLutLowerCutoff)
        {
            // Both bounds are divided by 65536; for example, a cutoff of 1000 gives about 0.0153
            // and a maximum gray value of 4095 about 0.0625.
            var shiftedLowerBound = relativeProjectionLutLowerCutoff / 65536.0;
            var shiftedUpperBound = dataProperties.MaxGrayValue / 65536.0;
            var tf = new TFModelProjectionGamma(shiftedLowerBound, shiftedUpperBound, ProjectionLutGamma);
            tf.Update();
            return tf;
        }

        protected abstract Image2DUShortCli AsynchronousProjectionImageGeneration();
        protected abstract Image2DUShortCli SynchronousProjectionImageGeneration();
        protected abstract bool IsCachedImageCurrent();

        /// <summary>
        /// Gets or sets a value indicating whether computation is done instantly when OnActivate is 
        /// called or delayed until first rendering.
        /// </summary>
        public bool ComputeOnActivate { get; set; }

        protected override void OnActivate()
        {
            AddRenderer(new Renderer2DImage(Priorities.Renderers[GetType()], this));
            // True by default from the constructor, so the first image is requested during
            // activation.
            if (ComputeOnActivate)
            {
                GetImage();
            }
        }

        public override Image2DUShortCli GetImage()
        {
            lock (_getImageLock)
            {
                // No image is produced without volume data or while either framebuffer dimension
                // is 0.
                if (VolumeData == null || Scene.RenderDevice.FramebufferDimension.X == 0 || Scene.RenderDevice.FramebufferDimension.Y == 0)
                    return null;


                // lock(this) covers only the cache check and the flag reset. Generation afterwards
                // runs outside it but still inside _getImageLock, so two GetImage calls never
                // generate at the same time.
                lock (this)
                {
                    // special case if no change occured
                    if (!ForceProjectionImageGeneration && IsCachedImageCurrent())
                    {
                        Logger.Debug("GetImage() called, no significant update occured.");
                        return m_Image;
                    }
                    // Cleared under the same lock as the check, so one forced request leads to a
                    // single regeneration.
                    ForceProjectionImageGeneration = false;
                }

                // create new image
                return (ForceSynchronousProjectionImageGeneration) ? SynchronousProjectionImageGeneration() : AsynchronousProjectionImageGeneration();
            }
        }
    }
}

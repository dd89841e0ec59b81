using VelnoLin.Tools.CppCliLib;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// This SceneModel visualizes a 2D image out of a <see cref="VolumeScan"/>.
    /// </summary>
    /// <typeparam name="TScene">Type of the scene</typeparam>
    public abstract class SceneModelVolume2DImage<TScene> : SceneModel2D<TScene>, ISceneModelOrientedImageFromProjection, ISceneModelOrientedImage<Image2DUShortCli>
        where TScene : Scene
    {
        /// <summary>
        /// The image
        /// </summary>
        protected Image2DUShortCli m_Image;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelVolume2DImage{TSceneBase}"/> class.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="volume">The volume.</param>
        /// <param name="transferFunction">The transfer function.</param>
        protected SceneModelVolume2DImage(SceneModelConfig<TScene> config, VolumeScan volume, ITransferFuncLutProvider<uint> transferFunction)
            : base(config)
        {
            Volume = volume;
            TransferFunction = transferFunction;
        }

        /// <summary>
        /// Gets the scene base.
        /// </summary>
        /// <value>
        /// The scene base.
        /// </value>
        public abstract Scene SceneBase { get; }

        /// <summary>
        /// False while a projection image is computed in the background, true once the image is complete.
        /// </summary>
        public bool ImageCalculationCompleted { get; protected set; } = true;

        /// <summary>
        /// Gets the volume.
        /// </summary>
        /// <value>
        /// The volume.
        /// </value>
        public VolumeScan Volume { get; private set; }

        /// <summary>
        /// Gets the volume data.
        /// </summary>
        /// <value>
        /// The volume data.
        /// </value>
        public SliceImage3DUShortCli VolumeData
        {
            get
            {
                // The volume is fetched from the supplier on every read, not cached here.
                return Volume.VolumeSupplier.GetVolume();
            }
        }

        /// <summary>
        /// Gets the render rectangle.
        /// </summary>
        /// <value>
        /// The render rectangle.
        /// </value>
        public abstract OrientedRectangle RenderRectangle { get; }

        /// <summary>
        /// Gets the transfer function.
        /// </summary>
        /// <value>
        /// The transfer function.
        /// </value>
        public ITransferFuncLutProvider<uint> TransferFunction { get; private set; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <returns></returns>
        public abstract Image2DUShortCli GetImage();
    }
}

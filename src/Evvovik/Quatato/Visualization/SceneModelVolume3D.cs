using System;
using System.Windows.Media.Media3D;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Point3D = System.Windows.Media.Media3D.Point3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;

// ReSharper disable once CheckNamespace
namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Scene model that represents a volume with additional settings of region of interest. This model fires before the scenemodels of surface models.
    /// </summary>
    public class SceneModelVolume3D : SceneModel<Scene3DVolumetric>
    {

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneModelVolume3D"/> class.
        /// </summary>
        /// <param name="config">The configuration object that defines what render and interactions classes to use.</param>
        /// <param name="volumes">The volumes.</param>
        /// <param name="vrSettings">The settings.</param>
        public SceneModelVolume3D(SceneModelConfig<Scene3DVolumetric> config, DerivedVolumesVolumeRendering volumes, VolumeRenderingVisSettings vrSettings) : base(config)
        {
            try
            {
                m_Volumes = volumes;
                m_VRSettings = vrSettings;
                // The bounding box model is created with the same config but is activated only if
                // configuration asks for it.
                _sceneModelBoundingBox = new SceneModelBoundingBox(config);
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Gets the current rendering settings.
        /// </summary>
        /// <value>
        /// The <see cref="VolumeRenderingVisSettings"/> vr settings.
        /// </value>
        public VolumeRenderingVisSettings VRSettings => m_VRSettings;

        /// <summary>
        /// Gets the <see cref="DerivedVolumesVolumeRendering"/> object for this scene model. 
        /// </summary>
        /// <value>
        /// The <see cref="DerivedVolumesVolumeRendering"/> object.
        /// </value>
        public DerivedVolumesVolumeRendering Volumes => m_Volumes;

        /// <summary>
        /// Gets the transformation of volume associated with ISceneModel.
        /// </summary>
        /// <value>
        /// The <see cref="Transformation"/> of the volume.
        /// </value>
        public Transformation VolumeTransform => m_Volumes.SourceVolume.CurrentTransform;

        /// <summary>
        /// Gets or sets the clipping plane.
        /// </summary>
        /// <value>
        /// The clipping plane <see cref="Vector3D"/>.
        /// </value>
        public Vector3D ClippingPlane { get; set; }

        #region SceneModel

        /// <inheritdoc />
        protected internal override void AddRenderer(RendererBase r)
        {
            // Only a RendererVolume3D is accepted, because it is also installed as the group's
            // single volume renderer.
            var renderer = r as RendererVolume3D;
            if (renderer == null)
                throw new ArgumentException("r must be a RendererVolume3D");

            // Volume renderer is renderd outside the renderer group because this is a special (static) renderer and the advanced rendering modes are only
            // supported with volumes. No other surface geometry will be rendered with the special renderer modes.

            m_Renderers.Add(renderer);
            // Setting this replaces any volume renderer set earlier; the earlier one is not
            // disposed here.
            Scene.RendererGroup.VolumeRenderer = renderer;
        }

        /// <inheritdoc />
        protected internal override void RemoveRenderer(RendererBase r)
        {
            var renderer = r as RendererVolume3D;
            if (renderer == null)
                throw new ArgumentException("r must be VolumeRenderer.");

            // Whatever renderer the group currently holds is disposed, even if it is not the one
            // passed in.
            m_Renderers.Remove(renderer);
            var volumeRenderer = Scene.RendererGroup.VolumeRenderer;
            volumeRenderer?.Dispose();
            Scene.RendererGroup.VolumeRenderer = null;
        }



        /// <summary>
        /// <see cref="SceneModelBase.OnActivate"/>
        /// </summary>
        protected override void OnActivate()
        {
            // The volume renderer is added before the bounding box model is activated.
            var volumeRenderer = new RendererVolume3D(Priorities.Renderers[typeof(SceneModelVolume3D)], Scene, this);
            AddRenderer(volumeRenderer);

            if (PresentationConfiguration.RenderBoundingBox)
            {
                _sceneModelBoundingBox.Activate();
            }
        }
        #endregion
        #region Fields

        private DerivedVolumesVolumeRendering m_Volumes;

        private VolumeRenderingVisSettings m_VRSettings;
        private Pen _pen;
        private Transformation _transformation;


        /// <summary>
        /// The scene model <see cref="SceneModelBoundingBox"/> of the bounding-box
        /// </summary>
        private SceneModelBoundingBox _sceneModelBoundingBox;
        #endregion
    }
}

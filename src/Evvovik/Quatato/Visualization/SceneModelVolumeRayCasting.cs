/*
 * Scene model for volume ray casting. It holds the derived volumes, the vis settings, a render
 * rectangle and the ray-casting parameters that renderers read, starting from fixed defaults.
 * Activation builds a RendererVolumeRayCasting bound to this model and registers it twice: in the
 * model's renderer list and as the single ray-cast renderer of the scene's renderer group.
 * Removing a renderer drops it from the list, disposes whatever renderer the group holds and
 * empties that slot.
 */
using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Utilities;
using log4net;
using VelnoLin.Tools.CppCliLib;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelVolumeRayCasting : SceneModel<Scene3DVolumetric>
    {
        #region boundingbox

        private OrientedRectangle m_boundingbox;
        public virtual OrientedRectangle RenderRectangle
        {
            get { return m_boundingbox; }
            set { m_boundingbox = value; }
        }

        #endregion

        #region fields

        private DerivedVolumesVolumeRendering m_Volumes;
        private VolumeRenderingVisSettings m_VRSettings;

        private int m_sliceCount = 0;
        private int m_lightPositionXY = 0;
        private int m_lightIntensity = 0;
        private int m_silhouetteEnhancement = 0;
        private int m_boundaryEnhancement = 0;
        private bool m_gradientShading = false;

        private bool m_isInteracting = false;
        private bool m_renderPolygon = false;

        #endregion

        #region constructor
        public SceneModelVolumeRayCasting(SceneModelConfig<Scene3DVolumetric> config, DerivedVolumesVolumeRendering volumes, VolumeRenderingVisSettings vrSettings)
            : base(config)
        {
            // On failure the base is disposed before rethrowing, since the caller gets no instance
            // to dispose. A null volumes, or volumes whose GrayValuesLarge is null, throws here.
            try
            {
                m_Volumes = volumes;
                m_VRSettings = vrSettings;

                var voxelX = volumes.GrayValuesLarge.Width * volumes.GrayValuesLarge.VoxelSize.X;
                var voxelY = volumes.GrayValuesLarge.Height * volumes.GrayValuesLarge.VoxelSize.Y;

                // These are the starting parameters. BoundaryEnhancement and IsInteracting keep
                // their field defaults of 0 and false.
                m_sliceCount = 250;
                m_renderPolygon = false;
                m_gradientShading = true;
                m_lightPositionXY = 180;
                m_silhouetteEnhancement = 0;
                m_lightIntensity = 375;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion
        #region properties
        public VolumeRenderingVisSettings VRSettings
        {
            get { return m_VRSettings; }
        }

        public DerivedVolumesVolumeRendering Volumes   
        {
            get { return m_Volumes; }
        }

        public int SliceCount
        {
            get { return m_sliceCount; }
            set { m_sliceCount = value; }
        }

        public int LightPositionXY
        {
            get { return m_lightPositionXY; }
            set { m_lightPositionXY = value; }
        }

        public int LightIntensity
        {
            get { return m_lightIntensity; }
            set { m_lightIntensity = value; }
        }

        public int SilhouetteEnhancement
        {
            get { return m_silhouetteEnhancement; }
            set { m_silhouetteEnhancement = value; }
        }

        public int BoundaryEnhancement
        {
            get { return m_boundaryEnhancement; }
            set { m_boundaryEnhancement = value; }
        }

        public bool GradientShading
        {
            get { return m_gradientShading; }
            set { m_gradientShading = value; }
        }

        public bool IsInteracting
        {
            get { return m_isInteracting; }
            set { m_isInteracting = value; }
        }

        public bool RenderPolygon
        {
            get { return m_renderPolygon; }
            set { m_renderPolygon = value; }
        }

        #endregion
        #region methods

        /// <summary>
        /// Accepts only ray-casting renderers, and the scene's group must be a
        /// RendererGroup3DRayCasting. The group slot holds one renderer, so adding a second one
        /// replaces the first in the slot while both stay in m_Renderers.
        /// </summary>
        protected internal override void AddRenderer(RendererBase r)
        {
            RendererVolumeRayCasting ptrR = r as RendererVolumeRayCasting;
            if (ptrR == null)
            {
                throw new ArgumentException("r must be a RendererVolumeRayCasting");
            }

            m_Renderers.Add(ptrR);
            (Scene.RendererGroup as RendererGroup3DRayCasting).RayCastRenderer = ptrR;
        }

        protected internal override void RemoveRenderer(RendererBase r)
        {
            RendererVolumeRayCasting ptrR = r as RendererVolumeRayCasting;
            if (ptrR == null)
            {
                throw new ArgumentException("r must be RendererVolumeRayCasting.");
            }

            m_Renderers.Remove(ptrR);

            // Disposes the renderer the group currently holds, which can differ from r when
            // several were added. r itself is only taken out of the list.
            RendererGroup3DRayCasting pRendererGroup = Scene.RendererGroup as RendererGroup3DRayCasting;
            if (pRendererGroup.RayCastRenderer != null)
                pRendererGroup.RayCastRenderer.Dispose();
            pRendererGroup.RayCastRenderer = null;
        }
        /// <summary>
        /// The renderer's priority comes from the Priorities table, keyed by this model type.
        /// </summary>
        protected override void OnActivate()
        {
            RendererVolumeRayCasting volRen = new RendererVolumeRayCasting(
                Priorities.Renderers[typeof(SceneModelVolumeRayCasting)],
                Scene,
                this);
            AddRenderer(volRen);
        }

        #endregion
    }
}

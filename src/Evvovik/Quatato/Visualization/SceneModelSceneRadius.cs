/*
 * Draws a semi-transparent indigo circle centred on the origin, with a pen whose thickness is
 * derived from the scene extent and the canvas resolution.
 */
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using System.Windows.Media;
using Pen = Evvovik.Quatato.Utilities.Pen;

namespace Evvovik.Quatato.Visualization
{
    public class SceneModelSceneRadius : SceneModel<Scene2D>
    {
        
        public SceneModelSceneRadius(SceneModelConfig<Scene2D> config) : 
            base(config)        
        {
        }

        protected override void OnActivate()
        {
            AddRenderer(new RendererCircle(Priorities.Renderers[typeof(SceneModelSceneRadius)], Scene, new ControlPoint(new System.Windows.Media.Media3D.Point3D(0, 0, 0)), SceneRadiusPen));
        }

        private Pen SceneRadiusPen()
        {
            var sceneResolution = Scene.CalculateRendertimeCanvasResolution();
            // Example: radius 50 and resolution 0.5 give a thickness of 2 * 100 = 200; a
            // resolution of 0 or less falls back to 2 * 10 = 20.
            var thickness = 2 * (sceneResolution > 0 ? Scene.SceneExtent.Radius / sceneResolution : 10);

            var color = Colors.Indigo;
            color.A = 128;

            return new Pen(color, thickness);
        }
    }
}

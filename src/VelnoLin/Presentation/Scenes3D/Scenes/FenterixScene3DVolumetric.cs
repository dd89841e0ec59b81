/*
 * Adapts a volumetric 3D scene to a volume view model, with the same property mapping as the
 * ray-casting adapter. The scene's rotation, panning, clipping plane and region of interest live
 * in the view model, and any change there causes a redraw. The clipping plane is converted between
 * the view model's rectangle and the scene's plane on every get and set.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Extensions;
using VelnoLin.Tools.Domain.Core;
using OrientedRectangle = VelnoLin.Tools.Extensions.Media.OrientedRectangle;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    public class FenterixScene3DVolumetric : Scene3DVolumetric
    {
        private readonly IMediaFrameVol3DViewModel _context;

        public override RegionOfInterest RegionOfInterest => _context.FocusPoint.Roi;
        /// <summary>
        /// Reports an active clipping plane only while the current interaction is a clipping
        /// interaction.
        /// </summary>
        public override bool IsClippingPlaneActive => _context.Interaction is Clipping3DInteraction;
        public override System.Windows. Media.Media3D.Vector3D Rotation{ get => _context.Rotation; set => _context.Rotation = value; }
        public override Vector Panning
        {
            get { return _context.Panning;}
            set { _context.Panning = value; }
        }
        
        public override OrientedPlane ClippingPlane
        {
            get 
            {
                return _context.ClippingPlane.ToPlane();
            }
            set
            { 
                // Maps the plane's origin and direction vectors onto a newly created rectangle
                // rather than changing the existing one.
                _context.ClippingPlane = new OrientedRectangle() 
                { 
                    P = value.P, U = value.DirU, V = value.DirV
                }; 
            } 
        }
        
        public FenterixScene3DVolumetric(IMediaFrameVol3DViewModel context) : base()
        {
            _context = context;            
            // Listens to all properties through the weak event manager, so rotation, panning,
            // clipping or focus changes all lead to RenderScene.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(_context, (sender, args) => RenderScene(), string.Empty);
        }

        public override void BoundedPan(Vector delta)
        {            
            // Forwards the pan as X and Y components; keeping the pan within limits is the model's
            // job.
            _context.Model.BoundedPan(delta.X, delta.Y);            
        }
    }
}

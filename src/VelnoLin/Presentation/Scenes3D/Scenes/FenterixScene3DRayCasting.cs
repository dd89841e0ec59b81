/*
 * Adapts a ray-casting 3D scene to a volume view model. Rotation, panning, clipping plane and
 * region of interest are all read from and written to the view model, so the scene keeps none of
 * this state itself. Any property change on the view model triggers a redraw. Pan requests are
 * passed to the model, which applies the bounds.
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
    public class FenterixScene3DRayCasting : Scene3DRayCasting
    {
        private readonly IMediaFrameVol3DViewModel _context;
        
        public override RegionOfInterest RegionOfInterest => _context.FocusPoint.Roi;
        /// <summary>
        /// True only while the view model's current interaction is a clipping interaction; any
        /// other interaction, or none, reports the plane as inactive.
        /// </summary>
        public override bool IsClippingPlaneActive => _context.Interaction is Clipping3DInteraction;
        public override System.Windows. Media.Media3D.Vector3D Rotation { get => _context.Rotation; set => _context.Rotation = value; }
        public override Vector Panning
        {
            get { return _context.Panning; }
            set { _context.Panning = value; }
        }
        
        public override OrientedPlane ClippingPlane
        {
            get { return _context.ClippingPlane.ToPlane(); }
            set
            {
                 // Each set replaces the view model's rectangle with a new one built from the
                 // plane's origin and its two direction vectors.
                 _context.ClippingPlane = new OrientedRectangle() 
                 {
                    P = value.P, U = value.DirU, V = value.DirV
                 };
            }
         
        }
        
        public FenterixScene3DRayCasting(IMediaFrameVol3DViewModel context)            
        {
            _context = context;
            
            // An empty property name subscribes to every property change, so any view model update
            // redraws the scene; the weak event manager avoids a direct event reference from the
            // view model to the scene.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(_context, (sender, args) => RenderScene(), string.Empty);
        }

        public override void BoundedPan(Vector delta)
        {            
            // The vector is split into separate X and Y amounts, and the model decides how far the
            // pan may actually go.
            _context.Model.BoundedPan(delta.X, delta.Y);            
        }
    }
}

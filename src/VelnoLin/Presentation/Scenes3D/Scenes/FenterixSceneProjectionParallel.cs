/*
 * Provides a parallel-projection slice scene over a thick-slice model. The projection plane is
 * assembled from the model's slices on each read. Region-of-interest drags and position changes
 * are accepted but have no effect.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Extensions;
using VelnoLin.Tools.Domain.Core;

namespace VelnoLin.Presentation.Scenes3D.Scenes
{
    public class FenterixSceneProjectionParallel : FenterixScene2DSlice<IBoxRoiFocusPoint>
    {
        private readonly IMediaFrameVolThickSliceModel _context;
        
        public override OrientedPlane ProjectionPlane
        {
            get
            {                  
                // The origin comes from the nominal slice, while both in-plane axes come from the
                // effective slice, so the plane sits at the slice position with the effective
                // slice's orientation.
                var slice =  _context.Slice;                
                var p = slice.P;

                slice = _context.EffectiveSlice;
                 
                var u = slice.U;
                slice = _context.EffectiveSlice;
                var v = slice.V;

                return new OrientedPlane(p, u, v);
            }
        }
        
        /// <summary>
        /// The same model is passed to the base slice scene and also kept under its thick-slice
        /// type for the projection plane.
        /// </summary>
        public FenterixSceneProjectionParallel(IMediaFrameVolThickSliceModel context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Empty body: region-of-interest deltas change nothing in this scene, whatever the
        /// interaction state.
        /// </summary>
        public override void RoiPositionDeltaFunction(Vector3D delta, InteractionStateEnum interactionState)
        {
        }

        /// <summary>
        /// Empty body, so position requests leave the model and the projection plane unchanged.
        /// </summary>
        public override void ChangePosition(Point3D position)
        {
        }
    }
}

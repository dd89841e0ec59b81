/*
 * Decides whether a media frame in a 3D workspace may be rotated about U or V, based on the
 * workspace layout type and the frame's slice orientation. Both checks return false for any
 * workspace that is not an IImaging3DWorkspace, and for layouts other than the ones tested.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Business.Imaging3D.Contracts;

namespace Evvovik.Presentation.MediaDisplay.Widgets.ObjectBrowser.MediaFrames
{
    public class CapabilityConfiguration
    {
        public static bool CanRotateByU(IMediaWorkspaceBase workspace, IMediaFrameModel frame)
        {
            var ws3d = workspace as IImaging3DWorkspace;
            if(ws3d == null)
            {
                return false;
            }
            
            // Under a Galaxis layout, U rotation is allowed for any thin slice projection except
            // an axial one; thick-slice frames are excluded even when not axial.
            if(ws3d.Layout is IGalaxisLayout)
            {
                var sliceView = frame as IMediaFrameVolSliceProjection;
                return sliceView != null && !(frame is IMediaFrameVolThickSliceModel) && sliceView.Slice != OrientedRectangle.Axial;
            }
            // Under an MPR layout, only sagittal slices may rotate about U, the same rule
            // CanRotateByV applies.
            if (ws3d.Layout is IMprLayout)
            {
                var sliceView = frame as IMediaFrameVolSliceProjection;
                return sliceView != null && sliceView.Slice == OrientedRectangle.Sagittal;
                
            }
            return false;
        }

        public static bool CanRotateByV(IMediaWorkspaceBase workspace, IMediaFrameModel frame)
        {
            var ws3d = workspace as IImaging3DWorkspace;
            if (ws3d == null)
            {
                return false;
            }

            // V rotation exists only for MPR layouts; a Galaxis layout always yields false here.
            if (!(ws3d.Layout is IMprLayout))
            {
                return false;
            }

            var sliceView = frame as IMediaFrameVolSliceProjection;
            if (sliceView == null || sliceView.Slice != OrientedRectangle.Sagittal)
            {
                return false;
            }

            return true;
        }
    }
}

/*
 * View capability whose axis-aligned 2D mirroring can be set directly or changed through a UI
 * command typed by that mirroring value.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Presentation.Common.Contracts;

namespace VelnoLin.Presentation.Model.Contracts.MediaAspectes
{
    public interface IMirrorableViewAspect
    {
        AxisAligned2DMirroring Mirroring { get; set; }
        IFenterixUICommand<AxisAligned2DMirroring> MirroringCommand { get; }
    }
}

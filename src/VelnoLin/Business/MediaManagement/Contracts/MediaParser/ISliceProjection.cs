/*
 * Slice view settings that add an oriented rectangle to the shared IView members.
 */
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaParser
{
    public interface ISliceProjection : IView
    {
        OrientedRectangle Rectangle { get; set; }
    }
}

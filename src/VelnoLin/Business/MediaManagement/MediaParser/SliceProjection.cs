/*
 * A view whose slice is placed by an oriented rectangle, the only property it adds to View.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaParser;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.MediaParser
{
    public class SliceProjection : View, ISliceProjection
    {
        public OrientedRectangle Rectangle { get; set; }
    }
}

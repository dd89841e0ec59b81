/*
 * View capability for a rotation held as a double, settable directly or through a UI command typed
 * by double.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Presentation.Model.Contracts.MediaAspectes
{
    public interface IRotatableViewAspect
    {
        double Rotation { get; set; }
        IFenterixUICommand<double> RotateCommand { get; }
    }
}

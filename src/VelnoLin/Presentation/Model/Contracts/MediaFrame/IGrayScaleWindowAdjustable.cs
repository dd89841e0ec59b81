/*
 * Marks a type whose gray-scale window can be read and replaced.
 */
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IGrayScaleWindowAdjustable
    {
        GrayScaleWindow GrayScaleWindowAdjustment { get; set; }
    }
}

/*
 * Orientation annotation exposing text items to draw, a read-only rotation value and a burned-in
 * flag.
 */
using VelnoLin.Tools.TextRendering;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IOrientationAnnotationModel : IAnnotationModel, IContainsVisualElementScale
    {
        IEnumerable<TextAnnotationItem> DataItems { get; }

        bool IsBurnedIn { get; }

        double Rotation { get; }
    }
}

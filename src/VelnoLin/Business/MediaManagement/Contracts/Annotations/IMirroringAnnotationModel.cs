/*
 * Annotation that shows a mirroring state. DataItems maps AxisAligned2DMirroring values to icon
 * items, Mirroring is read-only, and a settable flag selects high-contrast icons.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.IconRendering;
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Annotations
{
    public interface IMirroringAnnotationModel : IAnnotationModel, IContainsVisualElementScale
    {
        IReadOnlyDictionary<AxisAligned2DMirroring, IconAnnotationItem> DataItems { get; }

        AxisAligned2DMirroring Mirroring { get; }

        bool UseHighContrastIcons { get; set; }
    }
}

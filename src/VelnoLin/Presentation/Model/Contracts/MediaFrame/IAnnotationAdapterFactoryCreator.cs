/*
 * Exposes a factory delegate that returns an AnnotationAdapterDIArgs on each call.
 */
using VelnoLin.Presentation.Common.Arguments;
using System;

namespace VelnoLin.Presentation.Model.Contracts.MediaFrame
{
    public interface IAnnotationAdapterFactoryCreator
    {
        Func<AnnotationAdapterDIArgs> AnnotationAdapterDIArgsFactory {get;}
    }
}

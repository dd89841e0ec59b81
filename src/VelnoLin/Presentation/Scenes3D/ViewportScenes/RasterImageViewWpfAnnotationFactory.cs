/*
 * Picks a WPF view for an annotation model shown over a raster image, using a fixed list of
 * registrations that each pair a view builder with an acceptance predicate. The on-screen and
 * offscreen entry points share the same check and build helpers, so offscreen rendering data plays
 * no part in the result. A model gets the view of the first registration that accepts it.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
 internal class RasterImageViewWpfAnnotationFactory : IAnnotationWpfFactory
 {
  private readonly IEnumerable<AnnotationWpfRegistration> _adapterRegistrations;

  public RasterImageViewWpfAnnotationFactory()
  {
   // Order matters because CreateView takes the first match. The orientation entry accepts a model
   // only when it has exactly one data item, is not burned in, and its media root does not call
   // for LR marker removal. The mirroring entry's predicate always returns true.
   _adapterRegistrations = new List<AnnotationWpfRegistration>
   {
    AnnotationWpfRegistration.Create<IOrientationAnnotationModel>(
     annotationModel => new OrientationAnnotationView { DataContext = new OrientationAnnotationViewModel(annotationModel) }
     ,
     model => ((IOrientationAnnotationModel)model).DataItems.Count() == 1 && !((IOrientationAnnotationModel)model).IsBurnedIn && !model.AnnotatedObject.MediaRoot.ShouldLRMarkerBeRemoved()
    ),

    AnnotationWpfRegistration.Create<IMirroringAnnotationModel>(
     annotationModel => new MirroringAnnotationView { DataContext = new MirroringAnnotationViewModel(annotationModel) }
     ,
     model => true
    )
   };
  }

  public bool CanCreateAdapterFor(IAnnotationModel annotationModel)
  {
   return CanCreate(annotationModel);
  }

  public bool CanCreateOffscreenAdapterFor(IAnnotationModel annotationModel)
  {
   return CanCreate(annotationModel);
  }

  public UIElement Create(IAnnotationModel annotationModel)
  {
   return CreateView(annotationModel);
  }

  public UIElement CreateForOffscreen(IAnnotationModel annotationModel, IOffscreenRenderingData offscreenRenderingData)
  {
   return CreateView(annotationModel);
  }

  private UIElement CreateView(IAnnotationModel annotationModel)
  {
   // A model no registration accepts throws here rather than yielding null. The predicates
   // therefore run twice: once here and once more in First below.
   if (!CanCreateAdapterFor(annotationModel))
    throw new Exception("Cannot map annotation model to adapter.");

   return _adapterRegistrations.First(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel)).Create(annotationModel);
  }

  private bool CanCreate(IAnnotationModel annotationModel)
  {
   return _adapterRegistrations.Any(annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor(annotationModel));
  }
 }
}

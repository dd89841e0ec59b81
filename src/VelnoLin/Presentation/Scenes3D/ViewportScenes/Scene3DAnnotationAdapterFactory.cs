/*
 * Lists the adapters that put five annotation model types into a Scene3D scene. Each registration
 * pairs a model interface with a builder that passes the scene, the model and a fresh
 * diArgsFactory result to the adapter constructor.
 */
using Evvovik.Quatato.Visualization;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using System;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
 internal class Scene3DAnnotationAdapterFactory : AnnotationAdapterFactory
 {
  /// <summary>
  /// The scene is cast once, up front, so a non-Scene3D argument throws InvalidCastException before
  /// any registration exists. diArgsFactory runs once for each adapter built, not once for the
  /// whole list.
  /// </summary>
  private static IEnumerable<AnnotationAdapterRegistration> CreateAdapterRegistrations(object scene, Func<AnnotationAdapterDIArgs> diArgsFactory)
  {
   var scene3D = (Scene3D)scene;

   return new List<AnnotationAdapterRegistration>
   {
    AnnotationAdapterRegistration.Create<IFreeHandAnnotationModel>(
     a => new FreeHandAnnotation3DSceneAdapter(scene3D, a, diArgsFactory())
    ),

    AnnotationAdapterRegistration.Create<ILengthMeasurementModel>(
     a => new DistanceMeasurement3DSceneAdapter(scene3D, a, diArgsFactory())
    ),

    AnnotationAdapterRegistration.Create<IRectangleAndAxisAnnotationModel>(
     a => new RectangleAndAxisAnnotationAdapter3D(scene3D, a, diArgsFactory())
    ),

    AnnotationAdapterRegistration.Create<IRectangleAnnotationModel>(
     a => new RectangleAnnotationAdapter3D(scene3D, a, diArgsFactory())
    ),

    AnnotationAdapterRegistration.Create<IPanoramaCurveAnnotationModel>(
     a => new PanoramaCurve3DSceneAdapter(scene3D, a, diArgsFactory())
    )
   };
  }
 }
}

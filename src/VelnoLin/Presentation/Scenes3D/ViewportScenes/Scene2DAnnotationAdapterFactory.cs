/*
 * Builds the table that maps each annotation model interface to a constructor for its 2D scene
 * adapter and hands that table to the base factory. The scene is cast to Scene2D once, and every
 * creation lambda captures it together with the DI argument factory. Length and reference
 * measurements choose a constructor by whether the model has media anchors. The orientation entry
 * also carries a second delegate that tests the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Presentation.Scenes3D.Annotations;
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
    /// <summary>   An annotation adapter factory for 2D scene. </summary>
    ///
    /// <seealso cref="AnnotationAdapterFactory"/>
    internal class Scene2DAnnotationAdapterFactory : AnnotationAdapterFactory
    {
        /// <summary>
        /// The registrations are built by a static method because they must exist before the base
        /// constructor runs, which receives them.
        /// </summary>
        public Scene2DAnnotationAdapterFactory(object scene, Func<AnnotationAdapterDIArgs> diArgsFactory)
            : base(CreateAdapterRegistrations(scene, diArgsFactory))
        {
        }

        #region FactoryMethods

        /// <summary>   Creates a collection of annotation adapter registrations for the specified scene. </summary>
        /// 
        /// <param name="scene">            The scene. </param>
        /// <param name="diArgsFactory">    A factory for annotation adapter DI arguments. </param>
        ///
        /// <returns>
        /// The new adapter registrations collection for the specified scene type 2D.
        /// </returns>
        private static IEnumerable<AnnotationAdapterRegistration> CreateAdapterRegistrations(object scene, Func<AnnotationAdapterDIArgs> diArgsFactory)
        {
            // The cast happens when the factory is constructed, so a scene that is not a Scene2D
            // throws InvalidCastException here.
            var scene2D = (Scene2D)scene;
            // diArgsFactory is invoked again for each adapter created, not once per factory. A
            // model with no media anchors gets an explicit font size: medium for length
            // measurements and small for reference measurements.
            var registrations = new List<AnnotationAdapterRegistration>
            {
                AnnotationAdapterRegistration.Create<ILengthMeasurementModel>(
                    model => model.MediaAnchors.Count == 0
                                 ? new DistanceMeasurement2DSceneAdapter(scene2D,
                                                                          FontSize.FontSizeMedium,
                                                                          model, diArgsFactory())
                                 : new DistanceMeasurement2DSceneAdapter(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IAngleMeasurementModel>(
                    model => new AngleMeasurementAdapter(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IReferenceMeasurementModel>(
                    model => model.MediaAnchors.Count == 0
                                 ? new DistanceMeasurement2DSceneAdapter(scene2D,
                                                                          FontSize.FontSizeSmall,
                                                                          model, diArgsFactory())
                                 : new DistanceMeasurement2DSceneAdapter(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IFreeTextAnnotationModel>(
                    model => new FreeTextAnnotation2DSceneAdapter(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IRectangleAnnotationModel>(
                    model => new RectangleAnnotationAdapter2D(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IFreeLineDrawingAnnotationModel>(
                    model => new LineStripAnnotationAdapter(scene2D, model, diArgsFactory())),
                AnnotationAdapterRegistration.Create<IOrientationAnnotationModel>(
                    model => new OrientationAnnotationAdapter(scene2D, model, diArgsFactory()),
                    model =>
                    {
                        // The delegate receives the model under a wider type, so it is cast back
                        // to the orientation interface before its members are read.
                        var orientationModel = (IOrientationAnnotationModel)model;
                        // True only when the item count is not exactly one and the model is not
                        // burned in. For example, zero items and not burned in gives true, one
                        // item gives false, and three burned-in items gives false.
                        return orientationModel.DataItems.Count() != 1 && !orientationModel.IsBurnedIn;
                    }),
                AnnotationAdapterRegistration.Create<IFreeHandAnnotationModel>(
                    model => new FreeHandAnnotation2DSceneAdapter(scene2D, model, diArgsFactory()))
            };

            // Entries are returned in the order listed above, with no check for duplicate model
            // types.
            return registrations;
        }

        #endregion FactoryMethods
    }
}

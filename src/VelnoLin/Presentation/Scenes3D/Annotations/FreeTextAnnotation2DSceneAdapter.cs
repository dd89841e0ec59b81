/*
 * Binds a free-text annotation model to a 2D scene model and keeps the two in step. The
 * constructor builds a FreeTextContext-backed scene model from the annotation's stored rectangle,
 * projection plane, text, size and mode, then subscribes to four context events. Each event
 * handler writes the changed value back into the annotation. For raster images, rectangle vectors
 * go through RectangleRestore when loading and RectanglePersist on each change; these apply
 * PatientToProjection and ProjectionToPatient respectively. OnDeactivateOverride removes the same
 * four subscriptions.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Contracts.Text;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Context;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization;
using Evvovik.Quatato.Visualization.SceneModels;
using OrientedRectangle = Evvovik.Quatato.Utilities.OrientedRectangle;
using Pen = Evvovik.Quatato.Utilities.Pen;
using SimpleRay3D = VelnoLin.Tools.Types.SimpleRay3D;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// 2D scene adapter for a free text annotation.
    /// </summary>
    internal class FreeTextAnnotation2DSceneAdapter : WidgetAnnotationAdapter<IFreeTextAnnotationModel, SceneModelFreeText>
    {
        #region properties

        private FreeTextContext Context => SceneModel.Context;

        #endregion properties

        #region class methods

        public FreeTextAnnotation2DSceneAdapter(Scene2D scene, IFreeTextAnnotationModel annotation, VelnoLin.Presentation.Common.Arguments.AnnotationAdapterDIArgs diArgs)
            : base(annotation, CreateSceneModel(annotation, scene, diArgs.TextInputProviderFactory()), diArgs)
        {
            // These subscriptions must be mirrored in OnDeactivateOverride; otherwise the context
            // would keep calling into this adapter and overwriting the annotation after
            // deactivation.
            Context.RectangleChangedEvent += OnRectangleChanged;
            Context.TextChangedEvent += OnTextChanged;
            Context.TextSizeChangedEvent += OnTextSizeChanged;
            Context.TextModeChangedEvent += OnTextModeChanged;
        }

        /// <summary>
        /// Parameters arrive as object and are cast back, so a wrong argument type throws
        /// InvalidCastException here. The context and dispatcher locals start as null so the local
        /// functions below can capture them before they are assigned.
        /// </summary>
        private static SceneModelFreeText CreateSceneModel(object annotation, object scene, object textInputProvider)
        {
            var scene2D = (Scene2D)scene;
            var inputProvider = (ITextInputProvider)textInputProvider;
            var annotationModel = (IFreeTextAnnotationModel)annotation;
            FreeTextContext context = null;
            UserInputRequestDispatcher inputRequestDispatcher = null;

            // An InitialSceneResolution of exactly 0 means nothing was stored yet, so the
            // rectangle stays default with all-zero vectors. Its cross product is then zero, and
            // the mirror step below is skipped.
            var projectedRectangleTemp = annotationModel.InitialSceneResolution != 0
                ? RectangleRestore(scene2D, annotationModel.Rectangle, annotationModel.AnnotatedObject)
                : default(OrientedRectangle);

            // This enforces orientation. For U=(1,0,0) and V=(0,1,0) the cross product is (0,0,1);
            // Z is positive, so U becomes (-1,0,0) and the cross product flips to (0,0,-1). The
            // scale matrix negates only X and Y of U; V is left as is.
            if (Vector3D.CrossProduct(projectedRectangleTemp.U, projectedRectangleTemp.V).Z > 0)
            {
                var mirror = new Matrix3D();
                mirror.Scale(new Vector3D(-1, -1, 1));
                projectedRectangleTemp.U = mirror.Transform(projectedRectangleTemp.U);
            }

            OrientedPlane originalProjectionPlane;

            // If building the plane from the stored values throws for any reason, the scene's
            // current projection plane is used instead.
            try
            {
                originalProjectionPlane = new OrientedPlane(
                    annotationModel.OriginalProjectionPlane.P,
                    annotationModel.OriginalProjectionPlane.U,
                    annotationModel.OriginalProjectionPlane.V);
            }
            catch
            {
                originalProjectionPlane = scene2D.ProjectionPlane;
            }

            // The lambdas read scene2D on every call, so the context always sees the current plane
            // and resolution rather than a snapshot taken here.
            var rectangleParams = new RectangleParams
            {
                Rectangle = projectedRectangleTemp,
                MapControlPointsToProjection = true,
                GetProjectionPlane = () => scene2D.ProjectionPlane,
                GetSceneResolution = () => scene2D.Resolution,
                OriginalProjectionPlane = originalProjectionPlane
            };

            // Reopens the input prompt using whatever text the provider currently holds.
            void OnUserInputRequestFinishedHandler()
            {
                inputProvider.RequestUserInput(inputProvider.Text, null);
            }

            // Copies the entered text into the context before signalling the dispatcher. The
            // context is assigned before this handler is registered, so it is never null when this
            // runs.
            void OnTextInteractionEndHandler(object sender, InputTextInteractionFinishedEventArgs args)
            {
                context.UserText = args.NewText;
                inputRequestDispatcher.RaiseUserInputRequestFinished();
            }

            inputRequestDispatcher = new UserInputRequestDispatcher(OnUserInputRequestFinishedHandler);

            inputProvider.PopupCaption = VelnoLin.Presentation.Scenes3D.Resources.Properties.Resources.Label_EnterText;
            inputProvider.Text = annotationModel.Text;
            // Cancelling the prompt cancels the annotated object's interaction; this throws if
            // that object is not an IInteractionHost.
            inputProvider.OnCancel =
                () =>
                {
                    ((IInteractionHost)annotationModel.AnnotatedObject).Interaction.Cancel();
                };

            // Stores the scene resolution on first use, so the next load of this annotation takes
            // the RectangleRestore branch above.
            if (FloatingPointExtensions.AlmostEqual(annotationModel.InitialSceneResolution, 0f))
            {
                annotationModel.InitialSceneResolution = scene2D.Resolution;
            }

            // The text passed here is the annotation's text, which was just copied into the
            // provider.
            context = new FreeTextContext(
                rectangleParams,
                inputRequestDispatcher,
                inputProvider.Text,
                annotationModel.InitialSceneResolution,
                annotationModel.TextSize,
                (FreeTextMode)annotationModel.TextModeValue);

            inputProvider.RegisterInputTextInteractionFinishedListener(OnTextInteractionEndHandler);

            // Falls back to red when the resource is missing or is not a SolidColorBrush.
            var color = Application.Current.Resources["UIControls_ColorBrush_StyleColor13"] is SolidColorBrush solidBrush ? solidBrush.Color : Colors.Red;

            var linePen = new Pen(color, DashStyles.Dash, 1.5);
            var controlPointPen = new Pen(Colors.LightYellow, 6);

            var model = new SceneModelFreeText(new SceneModelConfig<Scene2D>(scene2D), context)
            {
                LinePen = linePen,
                ControlPointPen = controlPointPen
            };

            return model;
        }

        /// <summary>
        /// Call to finish the adapter usage.
        /// </summary>
        public override void OnDeactivateOverride()
        {
            base.OnDeactivateOverride();
            // Removes exactly the four handlers added in the constructor; SceneModel.Context is
            // the same object the Context property returns.
            SceneModel.Context.RectangleChangedEvent -= OnRectangleChanged;
            Context.TextChangedEvent -= OnTextChanged;
            Context.TextSizeChangedEvent -= OnTextSizeChanged;
            Context.TextModeChangedEvent -= OnTextModeChanged;
        }

        /// <summary>
        /// Only the U and V vectors are converted, by treating them as points; the origin P is
        /// copied unchanged. Other annotated object types pass all three values through as is.
        /// </summary>
        private static VelnoLin.Tools.Extensions.Media.OrientedRectangle RectanglePersist(object scene, OrientedRectangle projectedRectangle, object annotatedObject)
        {
            var origin = projectedRectangle.P;
            var u = projectedRectangle.U;
            var v = projectedRectangle.V;

            if (annotatedObject is IMediaFrameRasterImageModel)
            {
                u = (Vector3D)((Scene)scene).ProjectionToPatient((Point3D)u);
                v = (Vector3D)((Scene)scene).ProjectionToPatient((Point3D)v);
            }

            return new VelnoLin.Tools.Extensions.Media.OrientedRectangle
            {
                P = origin,
                U = u,
                V = v
            };
        }

        /// <summary>
        /// Counterpart of RectanglePersist, converting U and V from patient space to projection
        /// space for raster images; P is copied unchanged.
        /// </summary>
        private static OrientedRectangle RectangleRestore(object scene, VelnoLin.Tools.Extensions.Media.OrientedRectangle patientRectangle, object annotatedObject)
        {
            var origin = patientRectangle.P;
            var u = patientRectangle.U;
            var v = patientRectangle.V;

            if (annotatedObject is IMediaFrameRasterImageModel)
            {
                u = (Vector3D)((Scene)scene).PatientToProjection((Point3D)u);
                v = (Vector3D)((Scene)scene).PatientToProjection((Point3D)v);
            }

            return new OrientedRectangle
            {
                P = origin,
                U = u,
                V = v
            };
        }

        #endregion class methods

        #region event handler

        private void OnRectangleChanged(object sender, RectangleCorner corner)
        {
            // Every rectangle change is persisted in patient space.
            Annotation.Rectangle = RectanglePersist(SceneModel.Scene, Context.Rectangle, Annotation.AnnotatedObject);

            // The original projection plane is recorded only once, while the annotation still
            // holds the default value; later changes keep the first plane.
            if (Annotation.OriginalProjectionPlane != default(VelnoLin.Tools.Extensions.Media.OrientedRectangle))
            {
                return;
            }

            Annotation.OriginalProjectionPlane = new VelnoLin.Tools.Extensions.Media.OrientedRectangle
            {
                P = Context.OriginalProjectionPlane.P,
                U = Context.OriginalProjectionPlane.DirU,
                V = Context.OriginalProjectionPlane.DirV
            };
        }

        private void OnTextChanged(object sender, (string oldText, string newText) args)
        {
            Annotation.Text = args.newText;
        }

        private void OnTextSizeChanged(object sender, (double oldTextSize, double newTextSize) args)
        {
            Annotation.TextSize = args.newTextSize;
        }

        private void OnTextModeChanged(object sender, (FreeTextMode oldTextMode, FreeTextMode newTextMode) args)
        {
            Annotation.TextModeValue = (int)args.newTextMode;
        }

        #endregion event handler

        #region public class methods

        /// <summary>
        /// Focuses on the annotation.
        /// </summary>
        public override void FocusAnnotation()
        {
            // For raster images, the focus ray starts at the projected center and runs along the
            // context normal. For volume slice projections, the stored plane normal is moved into
            // world space with the patient pose matrix. Focus is then set only when the model is
            // not already visible on the effective slice.
            var dir = Context.CalcNormalVector();

            if (Annotation.AnnotatedObject is IMediaFrameRasterImageModel)
            {
                var p = Context.CenterProjection;
                var ray = new SimpleRay3D(p, dir);

                Annotation.AnnotatedObject.SetDisplayFocus(ray);
            }
            else
            {
                var pp = Annotation.AnnotatedObject as IMediaFrameVolSliceProjection;

                if (pp != null)
                {
                    var p = Context.CenterWorld;
                    var m = pp.Volume.PatientPoseRelativeToDevice.ToMatrix();
                    var pln = Context.OriginalProjectionPlane;
                    var worldDir = m.Transform(pln.DirN);
                    var slice = pp.EffectiveSlice;

                    if (!SceneModel.IsModelVisibleOnPlane(slice.P, slice.Normal))
                    {
                        var ray = new SimpleRay3D(p, worldDir);
                        Annotation.AnnotatedObject.SetDisplayFocus(ray);
                    }
                }
            }

            // Resets the focus request on every path, including when no focus was set.
            Annotation.IsFocused = false;
        }

        #endregion public class methods

        #region Overrided methods (of class WidgetAnnotationAdapter)

        /// <summary>
        /// Sets the selection state of the annotation.
        /// </summary>
        /// <param name="isSelected">True if selected.</param>
        public override void SetSelected(bool isSelected)
        {
            // The dispatcher is notified only on selection; deselection just clears the flag.
            if (isSelected)
            {
                Context.InputRequestDispatcher.SelectionOccured();
            }

            SceneModel.IsInteractivelySelected = isSelected;
        }


        /// <summary>
        /// Adapter specialization..
        /// </summary>
        protected internal override void OnBeforeActivate()
        {
            base.OnBeforeActivate();
            // Whenever the annotation's Color changes, the listener pushes the new color to the
            // scene model.
            Listener.Attach<IFreeTextAnnotationModel, Color>(Annotation, (annotation) => annotation.Color, () => SetTextColor(Annotation.Color));
        }

        #endregion Overrided methods

        /// <summary>
        /// Converts the color and re-renders at once, so a color change shows without waiting for
        /// another redraw.
        /// </summary>
        private void SetTextColor(Color color)
        {
            SceneModel.TextColor = new ArgbColor(color);
            SceneModel.Scene.RenderScene();
        }
    }
}

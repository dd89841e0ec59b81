using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Domain.Context;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A free text note in a 2D scene. The click that starts it places it (its rectangle's corner P, in projection
    /// coordinates, along the projection plane's axes), then the user is asked for its text; it is finished when the
    /// user's input is done. Its text is drawn with the corner at P as the measurement labels are (an anchored text
    /// through the engine's text renderer); its pens keep no frame or handles, as the Direct3D engine is not rebuilt.
    /// </summary>
    public class SceneModelFreeText : SceneModel2D<Scene2D>, ISceneModelInteractive, ISelectable, IPosition3D
    {
        private readonly SceneModelAnchoredText _label;
        private InteractorPlaceOnClick _placer;

        public SceneModelFreeText(SceneModelConfig<Scene2D> config, FreeTextContext context)
            : base(config)
        {
            Context = context;
            _label = new SceneModelAnchoredText(new SceneModelConfig<Scene>(config.Scene, Priorities.Renderers[GetType()], config.InteractorPriority), this)
            {
                Alignment = CornerPosition.TopLeft
            };
            _label.Text.Text = context.UserText ?? string.Empty;
            _label.Text.Size = PresentationConfiguration.AnnotationFontSize;
            Context.TextChangedEvent += (sender, args) =>
            {
                _label.Text.Text = args.newText ?? string.Empty;
                Scene.RenderScene();
            };
            IsVisible = true;
        }

        public event EventHandler InteractionFinished;

        public event EventHandler InteractionCancelled;

        public event Action SelectionRequest;

        public FreeTextContext Context { get; }

        public Pen LinePen { get; set; }

        public Pen ControlPointPen { get; set; }

        public ArgbColor TextColor
        {
            get => _label.Text.Color;
            set => _label.Text.Color = value;
        }

        public bool IsVisible
        {
            get => _label.IsVisible;
            set => _label.IsVisible = value;
        }

        /// <summary>
        /// The note's corner in patient coordinates; setting it places the note there.
        /// </summary>
        public Point3D Position
        {
            get => Scene.ProjectionToPatient(Context.Rectangle.P);
            set => Context.Rectangle = new OrientedRectangle
            {
                P = Scene.PatientToProjection(value),
                U = (Vector3D)Scene.PatientToProjection((Point3D)Scene.ProjectionPlane.DirU),
                V = (Vector3D)Scene.PatientToProjection((Point3D)Scene.ProjectionPlane.DirV)
            };
        }

        public bool IsSelected { get; set; }

        public bool IsInteractivelySelected { get; set; }

        Scene ISceneModelInteractive.Scene => Scene;

        /// <summary>
        /// The click that started the tool (pre-create context) places the note and asks for its text.
        /// </summary>
        public void StartInteraction()
        {
            _placer = new InteractorPlaceOnClick(new PriorityInfo(10000d), Scene, point =>
            {
                RemoveInteractor(_placer);
                Position = point;
                Context.InputRequestDispatcher.UserInputRequestFinished += OnUserInputRequestFinished;
                Context.InputRequestDispatcher.RequestUserInput();
            });
            AddInteractor(_placer);
        }

        public void Finish()
        {
            Context.InputRequestDispatcher.UserInputRequestFinished -= OnUserInputRequestFinished;
        }

        /// <summary>
        /// Whether the note lies in the plane through the point with the normal (within one unit).
        /// </summary>
        public bool IsModelVisibleOnPlane(Point3D point, Vector3D normal)
        {
            if (normal.Length > 0)
                normal.Normalize();
            return Math.Abs(Vector3D.DotProduct(Context.CenterWorld - point, normal)) <= 1;
        }

        protected override void OnActivate()
        {
            _label.Activate();
        }

        protected override void OnDeactivate()
        {
            _label.Deactivate();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                _label.Dispose();
        }

        private void OnUserInputRequestFinished()
        {
            Context.InputRequestDispatcher.UserInputRequestFinished -= OnUserInputRequestFinished;
            (string.IsNullOrEmpty(Context.UserText) ? InteractionCancelled : InteractionFinished)?.Invoke(this, EventArgs.Empty);
        }
    }
}

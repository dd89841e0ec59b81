using System;
using System.Windows.Media.Media3D;
using Evvovik.Quatato.Domain.Context;
using Evvovik.Quatato.Utilities;
using Evvovik.Quatato.Visualization.SceneModelInterfaces;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// A free text note in a 2D scene. Placing it asks the user for its text; it is finished when the user's input
    /// is done. Plain: it keeps its pens, colour and selection, but nothing draws it, as the Direct3D engine is
    /// not rebuilt.
    /// </summary>
    public class SceneModelFreeText : SceneModel2D<Scene2D>, ISceneModelInteractive, ISelectable
    {
        public SceneModelFreeText(SceneModelConfig<Scene2D> config, FreeTextContext context)
            : base(config)
        {
            Context = context;
            IsVisible = true;
        }

        public event EventHandler InteractionFinished;

        public event EventHandler InteractionCancelled;

        public event Action SelectionRequest;

        public FreeTextContext Context { get; }

        public Pen LinePen { get; set; }

        public Pen ControlPointPen { get; set; }

        public ArgbColor TextColor { get; set; }

        public bool IsVisible { get; set; }

        public bool IsSelected { get; set; }

        public bool IsInteractivelySelected { get; set; }

        Scene ISceneModelInteractive.Scene => Scene;

        public void StartInteraction()
        {
            Context.InputRequestDispatcher.UserInputRequestFinished += OnUserInputRequestFinished;
            Context.InputRequestDispatcher.RequestUserInput();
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
        }

        private void OnUserInputRequestFinished()
        {
            Context.InputRequestDispatcher.UserInputRequestFinished -= OnUserInputRequestFinished;
            (string.IsNullOrEmpty(Context.UserText) ? InteractionCancelled : InteractionFinished)?.Invoke(this, EventArgs.Empty);
        }
    }
}

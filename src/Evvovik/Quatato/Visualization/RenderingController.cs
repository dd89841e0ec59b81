/*
 * Acts as the root renderer group with priority 0 and drives a frame. Every lifecycle call returns
 * early while no device is set. Initialize raises BeginRenderingEvent before initializing the
 * children. Render draws all non-promoted renderers first and promoted ones second. The children
 * are re-sorted whenever the renderer priorities signal an update. A renderer counts as promoted
 * when its object is selected in the scene's selection.
 */
using System;
using VelnoLin.Infrastructure.Core.Weak;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    /// <summary> Bridges the gap between the rendering framework (eg, OpenGL) with the rendering pipeline defined here.
    /// </summary>
    public class RenderingController : RendererGroupList
    {
        private readonly WeakEventHandler _prioritiesUpdatedHandler;
        private static readonly ILog _logger = LogManager.GetLogger(typeof (RenderingController));

        public bool Enabled { get; set; }
        public event EventHandler BeginRenderingEvent;
        public bool IsProcessingEvents { get; set; }

        internal RenderingController(Scene scene)
            : base(new PriorityInfo(0), scene)
        {
            Enabled = true;
            IsProcessingEvents = false;
            // The wrapper is kept in a field so that Dispose can unsubscribe with the same
            // instance it subscribed with.
            _prioritiesUpdatedHandler = new WeakEventHandler(new EventHandler(Renderers_PrioritiesUpdatedEvent));
            Priorities.Renderers.PrioritiesUpdatedEvent += (EventHandler)_prioritiesUpdatedHandler;
            this.SetPromotionCheckHandler(new Func<object, bool>(IsPromotingObjectSelected));
        }

        #region IRendererBase Members

        public override void Finish()
        {
            if (m_Device == null)
                return;
            base.Finish();
        }

        public override void Initialize()
        {
            if (m_Device == null)
                return;
            // Subscribers run before any child is initialized, so they can prepare state that
            // child initialization depends on.
            if (BeginRenderingEvent != null)
                BeginRenderingEvent(this, EventArgs.Empty);
            base.Initialize();
        }

        public override void Render()
        {
            if (m_Device == null)
                return;

            // This order puts promoted renderers after the others in each frame. Swapping the two
            // calls would draw the promoted ones first.
            base.ConditionallyRender(false);

            base.ConditionallyRender(true);
        }

        protected override void Dispose(bool disposing)
        {
            Priorities.Renderers.PrioritiesUpdatedEvent -= (EventHandler)_prioritiesUpdatedHandler;
            base.Dispose(disposing);
        }

        #endregion IRendererBase Members

        #region Priorities Members

        private void Renderers_PrioritiesUpdatedEvent(object sender, EventArgs e)
        {
            // Priorities may have changed values without any child being added, so the list has to
            // be re-sorted to keep the draw order right.
            SortRenderers();
        }

        #endregion Priorities Members

        private bool IsPromotingObjectSelected(object promotingSelectableObject)
        {
            return MyScene.Selection.IsObjectSelected(promotingSelectableObject);
        }
    }
}

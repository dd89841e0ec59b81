using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
    /// <summary>
    /// Base of everything the rendering controller draws: a prioritized, promotable item that knows its scene
    /// and its render device and is called once per frame with Initialize, Render and Finish.
    /// </summary>
    /// <remarks>
    /// The native Direct3D renderer is not part of this build: renderers whose drawing lived in native code
    /// keep this empty Render and draw nothing.
    /// </remarks>
    public abstract class RendererBase : PrioritizedPromotableItem, IDisposable
    {
        protected IRenderDevice m_Device;
        private readonly Scene m_BaseScene;
        private bool m_Disposed;

        protected RendererBase(PriorityInfo priority, Scene scene)
            : base(priority)
        {
            m_BaseScene = scene;
        }

        /// <summary>The scene the renderer draws for; the typed subclasses give it as their scene type.</summary>
        public Scene MyScene
        {
            get { return m_BaseScene; }
        }

        ~RendererBase()
        {
            Dispose(false);
        }

        /// <summary>
        /// Setting a device other than null tells the renderer through OnRenderDeviceChanged, so it can create
        /// its device resources.
        /// </summary>
        public virtual IRenderDevice RenderDevice
        {
            get { return m_Device; }
            set
            {
                m_Device = value;
                if (value != null)
                {
                    OnRenderDeviceChanged();
                }
            }
        }

        public virtual void OnRenderDeviceChanged()
        {
        }

        /// <summary>Called before the frame is drawn.</summary>
        public virtual void Initialize()
        {
        }

        public virtual void Render()
        {
        }

        /// <summary>Called after the frame is drawn.</summary>
        public virtual void Finish()
        {
        }

        /// <summary>
        /// Draws only the items whose promoted state matches bPromoted; a single renderer is drawn by its group.
        /// </summary>
        internal virtual void ConditionallyRender(bool bPromoted)
        {
        }

        /// <summary>Releases the renderer once; further calls do nothing.</summary>
        public void Dispose()
        {
            if (m_Disposed)
            {
                return;
            }

            m_Disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A renderer made of other renderers.
    /// </summary>
    public abstract class RendererGroupBase : RendererBase
    {
        protected RendererGroupBase(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
        }

        public abstract IEnumerable<RendererBase> Renderers { get; }
    }
}

/*
 * Keeps a list of child renderers in sorted order and passes device assignment, Initialize, Render
 * and Finish to each child in that order. Each of these calls locks the list itself, so a list
 * change on another thread waits until a pass over the children ends. Children are added at the
 * front and then re-sorted, and each child gets this group's promotion check. ConditionallyRender
 * walks the tree so that one pass can draw only promoted subtrees and another only non-promoted
 * ones. Dispose flattens the tree into leaves and disposes them in reverse.
 */
using System;
using System.Collections.Generic;
using log4net;

namespace Evvovik.Quatato.Visualization
{
    /// <summary> Aggregates a list of renderers into a single renderer. The priority of each of the renderers is
    /// used for ordering. Also, modifying of the priority to allow a particular renderer to be drawn on top or
    /// below the others.
    /// </summary>
    public class RendererGroupList : RendererGroupBase, IPrioritizedPromotableNode<Renderer>, IPrioritizedPromotableNode,
        IPrioritizedPromotableItem, IPrioritizedItem, IComparable<IPrioritizedItem>
    {
        /// <summary>
        /// Returns a copy made under the lock, so a caller can enumerate it while renderers are
        /// added or removed. Changing the returned list does not change the group.
        /// </summary>
        public List<IPrioritizedPromotableItem> Children
        {
            get
            {
                lock (m_RendererList)
                {
                    return m_RendererList.ConvertAll<IPrioritizedPromotableItem>(x => x);
                }
            }
        }

        /// <summary>
        /// The device is stored as well as pushed to the current children, so AddRenderer can give
        /// it to renderers added later.
        /// </summary>
        public override IRenderDevice RenderDevice
        {
            set
            {
                m_Device = value;
                lock (m_RendererList)
                {
                    foreach (var r in m_RendererList)
                        r.RenderDevice = m_Device;
                }
            }
        }

        public override IEnumerable<RendererBase> Renderers => m_RendererList;

        public int Count => m_RendererList.Count;

        private readonly List<RendererBase> m_RendererList = new List<RendererBase>();
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(RendererGroupList));

        public RendererGroupList(PriorityInfo priority, Scene scene) : base(priority, scene)
        {
        }

        public virtual void SortRenderers()
        {
            lock (m_RendererList)
            {
                m_RendererList.Sort();
            }
        }

        /// <summary>
        /// The device is assigned outside the lock and before the renderer enters the list, so it
        /// is never rendered without one once a device exists. List.Sort is not stable, so a
        /// newcomer is not guaranteed a place among children of equal priority.
        /// </summary>
        public virtual void AddRenderer(RendererBase r)
        {
            if (m_Device != null)
                r.RenderDevice = m_Device;
            lock (m_RendererList)
            {
                m_RendererList.Insert(0, r);
                m_RendererList.Sort();
            }
            // Runs after the lock is released, so a child is briefly in the list before it has the
            // group's promotion check.
            r.SetPromotionCheckHandler(PromotionCheckHandler);
        }

        #region IRendererBase Members

        public override void Finish()
        {
            lock (m_RendererList)
            {
                foreach (var r in m_RendererList)
                    r.Finish();
            }
        }

        public override void Initialize()
        {
            lock (m_RendererList)
            {
                foreach (var r in m_RendererList)
                    r.Initialize();
            }
        }

        public virtual void RemoveRenderer(RendererBase r)
        {
            lock (m_RendererList)
            {
                m_RendererList.Remove(r);
            }
        }

        public override void Render()
        {
            lock (m_RendererList)
            {
                foreach (var r in m_RendererList)
                    r.Render();
            }
        }

        #endregion IRendererBase Members

        #region INamedRendererGroup Members

        public RendererBase GetRenderer(int index)
        {
            lock (m_RendererList)
            {
                return m_RendererList[index];
            }
        }
        #endregion INamedRendererGroup Members

        #region IRendererPromotableNode Members

        /// <summary>
        /// On the promoted pass, a promoted child is drawn whole with Render and a non-promoted
        /// child is searched for promoted descendants. The non-promoted pass works the other way
        /// round. Example: group G holds A (promoted) and B (not promoted), and B holds promoted C.
        /// Pass true renders A and recurses into B, which renders C. Pass false recurses into A and
        /// renders B directly.
        /// </summary>
        internal override void ConditionallyRender(bool bPromoted)
        {
            lock (m_RendererList)
            {
                foreach (var r in m_RendererList)
                {
                    if (bPromoted && r.IsPromoted() || (!bPromoted && !r.IsPromoted()))
                    {
                        r.Render();
                    }
                    else
                    {
                        r.ConditionallyRender(bPromoted);
                    }
                }
            }
        }

        #endregion IRendererPromotableNode Members

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Leaves are disposed from last to first, and each one's type and index are logged
                // at debug level before its Dispose call.
                var leaves = this.GetFlatListOfLeaves<Renderer>();
                for (int i = leaves.Count - 1; i >= 0; i--)
                {
                    s_Logger.Debug(leaves[i].GetType().FullName + " (" + i + "): Dispose()");
                    leaves[i].Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}

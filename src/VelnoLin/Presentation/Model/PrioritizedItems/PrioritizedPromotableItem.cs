/*
 * Models a prioritised item that counts as promoted when a caller-supplied predicate accepts any
 * of its bound promoter objects. Promoters are kept in a duplicate-free list, and IsPromoted tests
 * them in binding order. The constructor is protected, so instances come only from subclasses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;

namespace VelnoLin.Presentation.Model.PrioritizedItems
{
    public class PrioritizedPromotableItem : IPrioritizedPromotableItem
    {
        private PriorityInfo m_priority;
        protected Func<object, bool> m_PromotionCheckHandler;
        /// <summary>
        /// Membership uses List.Contains, which compares by the objects' Equals.
        /// </summary>
        private List<object> m_Promoters;

        protected PrioritizedPromotableItem(PriorityInfo priority)
        {
            m_priority = priority;
            m_Promoters = new List<object>();
        }

        public Contracts.PrioritizedItems.PriorityInfo Priority { get { return m_priority; } }

        public int CompareTo(IPrioritizedItem other)
        {
            // Negated so that sorting ascending puts higher priorities first.
            return -this.Priority.CompareTo(other.Priority);
        }

        /// <summary>
        /// IsPromoted reads the field directly, so overriding this getter does not change what
        /// IsPromoted evaluates.
        /// </summary>
        public virtual Func<object, bool> PromotionCheckHandler { get { return m_PromotionCheckHandler; } set { m_PromotionCheckHandler = value; } }

        public void BindPromoter(object promoter)
        {
            // Binding the same promoter twice is a no-op.
            if (m_Promoters.Contains(promoter)) return;

            m_Promoters.Add(promoter);
        }

        public void UnbindPromoter(object promoter)
        {
            if (!m_Promoters.Contains(promoter)) return;

            m_Promoters.Remove(promoter);
        }

        public void UnbindAllPromoters()
        {
            m_Promoters.Clear();
        }


        /// <summary>
        /// Promoted when the check handler accepts at least one bound promoter; with no handler or
        /// no promoters, never.
        /// </summary>
        public bool IsPromoted()
        {
            if (m_PromotionCheckHandler == null)
            {
                return false;
            }

            if (m_Promoters.Count == 0)
            {
                return false;
            }

            foreach (var nPromoter in m_Promoters)
            {
                // Evaluation stops at the first accepted promoter. For example, with promoters A
                // then B and a handler accepting A, B is never passed to the handler.
                if (m_PromotionCheckHandler(nPromoter))
                {
                    return true;
                }
            }

            return false;
        }
    }
}

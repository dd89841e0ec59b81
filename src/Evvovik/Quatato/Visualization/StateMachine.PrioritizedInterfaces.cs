/*
 * Declares ordering contracts for prioritized items: each exposes a PriorityInfo and compares
 * against others, promotable items bind and unbind promoter objects and report promotion, and
 * nodes add a list of child items.
 */
using VelnoLin.Tools.CppCliLib.Ext.Dom.Events;
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
    public interface IPrioritizedItem : IComparable<IPrioritizedItem>
    {
        PriorityInfo Priority { get; }
    }
    public interface IPrioritizedPromotableItem : IPrioritizedItem
    {
        Func<object, bool> PromotionCheckHandler { set; }
        void BindPromoter(object promoter);
        void UnbindPromoter(object promoter);
        void UnbindAllPromoters();
        bool IsPromoted();
    }
    // same interface but will not be cast implicitly
    public interface IPrioritizedPromotableNode : IPrioritizedPromotableItem
    {
        List<IPrioritizedPromotableItem> Children { get; }
    }

}

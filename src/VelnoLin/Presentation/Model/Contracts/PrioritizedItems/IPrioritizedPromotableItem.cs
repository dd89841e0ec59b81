/*
 * Prioritized item that promoter objects bind to and unbind from. IsPromoted reports the state,
 * and the write-only PromotionCheckHandler maps an object to a bool.
 */
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;

namespace VelnoLin.Presentation.Model.Contracts.PrioritizedItems
{
    public interface IPrioritizedPromotableItem : IPrioritizedItem
    {
        Func<object, bool> PromotionCheckHandler { set; }
        void BindPromoter(object promoter);
        void UnbindPromoter(object promoter);
        void UnbindAllPromoters();
        bool IsPromoted();

    }
}

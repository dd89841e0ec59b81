using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Model.Contracts.PrioritizedItems
{
    public interface IPrioritizedPromotableNode : IPrioritizedPromotableItem
    {
        /// <summary>
        /// A mutable list is exposed, so callers can add or remove children directly.
        /// </summary>
        List<IPrioritizedPromotableItem> Children { get; }
    }

    /// <summary>
    /// A node whose leaves are of type TLeaf; the typed form lets GetFlatListOfLeaves collect them.
    /// </summary>
    public interface IPrioritizedPromotableNode<TLeaf> : IPrioritizedPromotableNode
        where TLeaf : IPrioritizedPromotableItem
    {
    }
}

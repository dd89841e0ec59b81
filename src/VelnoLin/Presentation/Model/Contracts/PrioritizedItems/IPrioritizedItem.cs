/*
 * Item ordered by a PriorityInfo and comparable with any other IPrioritizedItem for sorting.
 */
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using System;

namespace VelnoLin.Presentation.Model.Contracts.PrioritizedItems
{
    public interface IPrioritizedItem : IComparable<IPrioritizedItem>
    {
        PriorityInfo Priority { get; }
    }
}

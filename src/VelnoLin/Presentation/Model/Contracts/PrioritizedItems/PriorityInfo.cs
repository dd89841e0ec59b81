/*
 * Mutable priority whose ordering is that of its double Value.
 */
using System;

namespace VelnoLin.Presentation.Model.Contracts.PrioritizedItems
{
    public class PriorityInfo : IComparable<PriorityInfo>
    {
        public double Value { get; set; }

        public PriorityInfo(double value)
        {
            Value = value;
        }

        public int CompareTo(PriorityInfo other)
        {
            // Uses double.CompareTo, so NaN sorts below every number, and a null other throws
            // NullReferenceException.
            return Value.CompareTo(other.Value);
        }
    }
}

/*
 * A mutable priority, compared by Value. PriorityMap rewrites Value in place, so anyone holding
 * the object sees the new priority.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
  public class PriorityInfo : IComparable<PriorityInfo>
  {
    public double Value { get; internal set; }

    public PriorityInfo(double value)
    {
      Value = value;
    }
    
    public int CompareTo(PriorityInfo other)
    {
      return Value.CompareTo(other.Value);
    }
  }
}

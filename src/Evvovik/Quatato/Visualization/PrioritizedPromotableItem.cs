/*
 * Item with a fixed priority that can be promoted: it is promoted when the check handler accepts
 * at least one of its bound promoters. With no handler or no promoters it never is.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{
  public class PrioritizedPromotableItem : IPrioritizedPromotableItem
  {
	public PriorityInfo Priority
	{
	  get { return m_priority; }
	}

	public int CompareTo(IPrioritizedItem other)
	{
	  // Reverses PriorityInfo's order, so sorting puts items that PriorityInfo ranks higher ahead
	  // of lower ones.
	  return -Priority.CompareTo(other.Priority);
	}

	public virtual Func<object, bool> PromotionCheckHandler
	{
	  get { return m_PromotionCheckHandler; }
	  set { m_PromotionCheckHandler = value; }
	}

	public void BindPromoter(object promoter)
	{
	  // Binding the same promoter twice keeps a single entry.
	  if (!m_Promoters.Contains(promoter))
	  {
		m_Promoters.Add(promoter);
	  }
	}

	public void UnbindPromoter(object promoter)
	{
	  if (m_Promoters.Contains(promoter))
	  {
		m_Promoters.Remove(promoter);
	  }
	}

	public void UnbindAllPromoters()
	{
	  m_Promoters.Clear();
	}

	public bool IsPromoted()
	{
	  if (m_PromotionCheckHandler == null || m_Promoters.Count == 0)
	  {
		return false;
	  }

	  foreach (var promoter in m_Promoters)
	  {
		if (m_PromotionCheckHandler(promoter))
		{
		  return true;
		}
	  }

	  return false;
	}

	protected PrioritizedPromotableItem(PriorityInfo priority)
	{
	  m_priority = priority;
	}

	private PriorityInfo m_priority;
	private readonly List<object> m_Promoters = new List<object>();

	protected Func<object, bool> m_PromotionCheckHandler;
  }
}

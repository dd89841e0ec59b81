/*
 * Holds the current interaction context for several listeners and raises InteractionContextChanged
 * on every assignment of Current, even when the value is unchanged.
 */
using System;

namespace Evvovik.Quatato.Visualization
{
  public class SharedInteractionContext
  {
	public InteractionContext Current
	{
	  get { return m_currentContext; }
	  set
	  {
		m_currentContext = value;
		if (InteractionContextChanged != null)
		{
		  InteractionContextChanged(this, EventArgs.Empty);
		}
	  }
	}

	public SharedInteractionContext(InteractionContext initialContext)
	{
	  // No handler can be attached yet here, so no event is raised.
	  Current = initialContext;
	}

	public event EventHandler InteractionContextChanged;
	private InteractionContext m_currentContext;
  }
}

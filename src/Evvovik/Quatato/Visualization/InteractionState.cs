using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
  /// <summary>
  /// A state that also carries the cursor to show and how the interactor responds while it is
  /// current.
  /// </summary>
  public class InteractionState : State
  {
	private Cursor _cursor = System.Windows.Input.Cursors.Arrow;
	private InteractorResponse m_Response;

	public InteractionState()
	{
	}

	public Cursor Cursor
	{
	  get { return _cursor; }
	  internal set { _cursor = value; }
	}

	public InteractorResponse Response
	{
	  get { return m_Response; }
	  internal set { m_Response = value; }
	}

	// Public string only used for debugging purposes (giving names to interaction states).
	public string Description { get; set; }
  }
}

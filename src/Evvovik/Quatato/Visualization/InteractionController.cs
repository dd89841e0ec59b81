/*
 * Routes input events to the interactors of a scene. When the render engine filters input, events
 * are queued, and consecutive mouse moves and per-touch moves are collapsed into the newest one.
 * Each rendering state change then drains the queue in arrival order; without filtering, events
 * are processed at once. Processing offers an event first to the interactor that last claimed
 * responsibility, then to the leaves with promoted ones first, and sends the resulting cursor to
 * the interaction device. A change of the shared context puts every leaf into that context's
 * initial state and recomputes cursor and response.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using log4net;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
  public class InteractionController : InteractorGroup
  {
	private static readonly ILog s_Logger = LogManager.GetLogger(typeof(InteractionController));

	private readonly List<InputEvent> _inputEventsList;
	private readonly Dictionary<int, List<TouchEvent>> _touchEventDict;

	private readonly WeakEventHandler _prioritiesUpdatedHandler;
	private readonly WeakEventHandler _sharedInteractionContextChangedHandler;
	private readonly WeakEventHandler<RenderingStateChangingEventArgs> _renderingStateChangingHandler;

    /// <summary>
    /// Interactor that was Responsible for the last event; it sees the next event first and keeps
    /// it while it stays Responsible.
    /// </summary>
    protected Interactor m_CachedInteractor;
	private SharedInteractionContext m_InteractionContext;
	private int m_LastEvent;
	private int m_LastInputEventsCount;
	private InteractorResponse m_Response;

	private static int s_EventCounter;

	internal InteractionController(Scene scene)
		: base(new PriorityInfo(0), scene)
	{
		_inputEventsList = new List<InputEvent>();
		_touchEventDict = new Dictionary<int, List<TouchEvent>>();

		_prioritiesUpdatedHandler = new WeakEventHandler(Interactors_PrioritiesUpdatedEvent);
		_sharedInteractionContextChangedHandler = new WeakEventHandler(InteractionContext_InteractionContextChanged);
		_renderingStateChangingHandler = new WeakEventHandler<RenderingStateChangingEventArgs>(RenderEngine_RenderingStateChanging);

	  // Gives this node and its current children the scene selection check, so leaves whose
	  // promoters are selected come first in event processing.
	  this.SetPromotionCheckHandler(IsPromotingObjectSelected);
	  Priorities.Interactors.PrioritiesUpdatedEvent += _prioritiesUpdatedHandler;
	  RenderEngine.RenderingStateChanging += _renderingStateChangingHandler;
	}

	public IInteractionDevice InteractionDevice { get; set; }

	public SharedInteractionContext Context
	{
	  get { return m_InteractionContext; }
	  // Moves the change subscription to the new shared context; assigning does not apply the new
	  // context's Current to the leaves.
	  set
	  {
		if (m_InteractionContext != null)
		{
		  m_InteractionContext.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
		}
		m_InteractionContext = value;
		if (m_InteractionContext != null)
		{
		  m_InteractionContext.InteractionContextChanged += _sharedInteractionContextChangedHandler;
		}
	  }
	}

	protected static ILog Log
	{
	  get { return s_Logger; }
	}

	private void InteractionContext_InteractionContextChanged(object sender, EventArgs e)
	{
	  SetInteractionContext(Context.Current);
	}

	#region Cursor

	private Cursor m_Cursor = System.Windows.Input.Cursors.Arrow;

	#endregion

	public void FilterAndQueueEvent(InputEvent e)
	{
	  if (s_Logger.IsDebugEnabled)
	  {
		// Debug-only count of events per window: once more than 1000 ms have passed since the
		// window opened, both the start time and the count are reset.
		m_LastInputEventsCount++;
		if (Environment.TickCount - m_LastEvent > 1000)
		{
		  m_LastEvent = Environment.TickCount;
		  m_LastInputEventsCount = 0;
		}
	  }

	  // The static counter numbers events in arrival order across all controllers, so the drain
	  // can sort merged touch events back into place.
	  e.TimeStamp = s_EventCounter++;

	  if (RenderEngine.FilterInputEvents)
	  {
		if (e is TouchEvent)
		{
		  var touchEvent = (TouchEvent)e;

		  lock (_touchEventDict)
		  {
			// The check and add run under the lock, as the drain enumerates the dictionary under it.
			if (!_touchEventDict.ContainsKey(touchEvent.Id))
			{
			  _touchEventDict[touchEvent.Id] = new List<TouchEvent>();
			}

			// A Move replaces the last queued event of its touch only if that event is a Move too;
			// e.g. with [Down t5, Move t6] queued, a Move t9 leaves [Down t5, Move t9]. Other
			// actions are appended.
			if (touchEvent.Action == TouchEvent.TouchAction.Move)
			{
			  int index = _touchEventDict[touchEvent.Id].Count - 1;
			  if (index >= 0 && (_touchEventDict[touchEvent.Id][index]).Action == TouchEvent.TouchAction.Move)
			  {
				_touchEventDict[touchEvent.Id][index] = touchEvent;
				return;
			  }
			}

			_touchEventDict[touchEvent.Id].Add(touchEvent);
		  }
		}
		else
		{
		  lock (_inputEventsList)
		  {
			if (e is MouseEvent)
			{
			  // Replace the last move event if exists, otherwise add.
			  MouseEvent mouseEvent = (MouseEvent)e;
			  if (mouseEvent.Type == MouseEventType.MouseMove)
			  {
				int i = _inputEventsList.Count - 1;
				// Only the last queued event is checked, so a move that follows any other queued
				// event is appended rather than merged.
				if (i >= 0 && _inputEventsList[i] is MouseEvent && ((MouseEvent)_inputEventsList[i]).Type == MouseEventType.MouseMove)
				{
				  _inputEventsList[i] = mouseEvent;
				  return;
				}
			  }
			}

			_inputEventsList.Add(e);
		  }
		}
	  }
	  else
	  {
		ProcessEvent(e);
	  }
	}

	/// <summary>
	/// Queued input is drained once per rendering state change, unless a drain is already running.
	/// </summary>
	/// <summary>
	/// Queues the event as above and tells whether an interactor of the scene is responsible: the last
	/// processed event found one.
	/// </summary>
	public void FilterAndQueueEvent(InputEvent e, ref bool isResponsible)
	{
	  FilterAndQueueEvent(e);
	  isResponsible = m_Response == InteractorResponse.Responsible;
	}

	private void RenderEngine_RenderingStateChanging(object sender, RenderingStateChangingEventArgs e)
	{
	  // The flag blocks re-entry: Monitor locks are re-entrant, so a state change raised during a
	  // drain would otherwise run ProcessEventList again on the same thread over the list being
	  // iterated.
	  if (!MyScene.Rendering.IsProcessingEvents)
	  {
		ProcessEventList();
	  }
	}

	private void ProcessEventList()
	{
	  lock (_inputEventsList)
	  {
		MyScene.Rendering.IsProcessingEvents = true;

		// Lock order is list, then dictionary, and FilterAndQueueEvent never holds both. Touch
		// lists are emptied, but their ids stay as keys.
		lock (_touchEventDict)
		{
		  foreach (var list in _touchEventDict.Values)
		  {
			foreach (var item in list)
			{
			  _inputEventsList.Add(item);
			}
			list.Clear();
		  }
		}

		_inputEventsList.Sort(InputEvent.Compare);

		for (int i = 0; i < _inputEventsList.Count; i++)
		{
		  // A failing event is logged and the rest still run, so the list is cleared and the flag
		  // reset.
		  try
		  {
			ProcessEvent(_inputEventsList[i]);
		  }
		  catch (Exception e)
		  {
			s_Logger.Warn("Exception at processing input events: " + e);
		  }
		}

		_inputEventsList.Clear();
		MyScene.Rendering.IsProcessingEvents = false;
	  }
	}

	private void ProcessEvent(InputEvent e)
	{
	  // The cursor starts as null, so if no interactor shows interest the device is given a null
	  // cursor.
	  m_Response = InteractorResponse.NoInterest;
	  m_Cursor = null;

	  if (e != null)
	  {
		// This copy is kept after the field is cleared, so the loop below skips this interactor
		// and it does not get the same event twice.
		Interactor interactor = m_CachedInteractor;

		if (m_CachedInteractor != null)
		{
		  // Process the event when the m_CachedInteractor is valid.
		  m_CachedInteractor.ProcessEvent(e);

		  if (m_CachedInteractor.Response == InteractorResponse.Responsible)
		  {
			// Do not proceed to search if the CachedInteractor is Responsible.
			m_Response = InteractorResponse.Responsible;
			m_Cursor = m_CachedInteractor.Cursor;

				InteractionDevice.ChangeCursor(m_Cursor);
				return;
		  }
		  else
		  {
			m_CachedInteractor = null;
			// Losing its claim also ends any mouse capture.
			if (InteractionDevice.HasMouseCapture())
			{
			  InteractionDevice.ReleaseMouseCapture();
			}
		  }
		}

		// Every interested leaf overwrites cursor and response, so a later CursorChange wins over
		// an earlier one; the first Responsible leaf ends the search and is cached.
		foreach (var leaf in this.GetSortedFlatListOfLeaves())
		{
		  // Don't process again if this is the selected interactor in CachedInteractor.
		  if (interactor != leaf)
		  {
			leaf.ProcessEvent(e);

			if (leaf.Response != InteractorResponse.NoInterest)
			{
			  m_Cursor = leaf.Cursor;
			  m_Response = leaf.Response;

			  if (leaf.Response == InteractorResponse.Responsible)
			  {
				// Stop the loop as soon as we find a responsible interactor.
				m_CachedInteractor = leaf;
				break;
			  }
			}
		  }
		}

		InteractionDevice.ChangeCursor(m_Cursor);
	  }
	}

	// Here we implement the promotion the selection to its exertions
	// cf. Promoter this member function will be called when checking whether the exertion is
	// promoted which will end up causing it to be selectable
	private bool IsPromotingObjectSelected(object promotingSelectableObject)
	{
	  return MyScene.Selection.IsObjectSelected(promotingSelectableObject);
	}

	private void Interactors_PrioritiesUpdatedEvent(object sender, EventArgs e)
	{
	  this.SortInteractors();
	}

	internal void AsyncInvoke(Delegate d)
	{
	  InteractionDevice.AsyncInvoke(d);
	}

	private void SetInteractionContext(InteractionContext context)
	{
	  m_Response = InteractorResponse.NoInterest;
	  m_Cursor = System.Windows.Input.Cursors.Arrow;

	  // Rank is Responsible over CursorChange over NoInterest, and the first leaf of the top rank
	  // wins: leaves [A CursorChange, B Responsible, C Responsible] give B's cursor. Leaves are
	  // walked in unsorted tree order here.
	  foreach (var leaf in this.GetFlatListOfLeaves())
	  {
		leaf.SetInteractionContextInternal(context);

		if ((leaf.Response == InteractorResponse.CursorChange && m_Response == InteractorResponse.NoInterest) ||
			(leaf.Response == InteractorResponse.Responsible && m_Response != InteractorResponse.Responsible))
		{
		  m_Response = leaf.Response;
		  m_Cursor = leaf.Cursor;
		}
	  }

		if (InteractionDevice != null)
		{
			InteractionDevice.ChangeCursor(m_Cursor);
		}
	}

	#region IDisposable

	private bool _disposed;

	protected override void Dispose(bool disposing)
	{
	  if (_disposed)
	  {
		return;
	  }

	  if (disposing)
	  {
		Priorities.Interactors.PrioritiesUpdatedEvent -= _prioritiesUpdatedHandler;
		RenderEngine.RenderingStateChanging -= _renderingStateChangingHandler;
		if (Context != null)
		{
		  Context.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
		  Context = null;
		}
	  }

	  _disposed = true;
	}

	#endregion IDisposable

	internal void UpdateInteractionContext()
	{
	  // Requires Context to be set.
	  SetInteractionContext(m_InteractionContext.Current);
	}

	internal void SetCurrentInteractionContextForInteractor(Interactor interactor)
	{
	  // Updates one interactor only; the controller's cursor and response are not recomputed, and
	  // Context must be set.
	  interactor.SetInteractionContextInternal(m_InteractionContext.Current);
	}
  }

}

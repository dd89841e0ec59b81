/*
 * Base for interactors that react to input through a state machine of InteractionState objects,
 * whose current state supplies the cursor and the response the controller reads. Subclasses build
 * states and typed transitions and register one initial state per interaction context, which the
 * controller applies when the context changes. Rendering can be split into an immediate update of
 * the interactor's own scene and a timed update of all visible scenes.
 */
using System.Timers;
using System.Windows.Input;
using VelnoLin.Infrastructure.Core.Weak;

namespace Evvovik.Quatato.Visualization
{
	public abstract class Interactor : InteractorBase
	{
		private readonly WeakEventHandler<ElapsedEventArgs> _timerElapsedHandler;
		private bool _timerHandlerInstalled = false;

		protected int _delayedUpdateTime;
		private Timer _timer;

		private readonly StateMachine<InteractionState> m_StateMachine = new StateMachine<InteractionState>();

		private readonly System.Collections.Generic.Dictionary<InteractionContext, InteractionState> m_mapContextToStates = new System.Collections.Generic.Dictionary<InteractionContext, InteractionState>();
	
		protected Interactor(PriorityInfo priority, Scene scene)
			: base(priority, scene)
		{
			_timerElapsedHandler = new WeakEventHandler<ElapsedEventArgs>(TimerElapsed);
		}

		/// <summary>
		/// The finalizer detaches from the timer only if StartDelayedUpdateTimer created one.
		/// </summary>
		~Interactor()
		{
		  if (_timerHandlerInstalled)
		  {
			_timer.Elapsed -= _timerElapsedHandler.Handler;
		  }
		}

		protected internal Cursor Cursor
		{
			get
			{
				// With no current state the interactor shows the arrow cursor, and Response
				// reports NoInterest in the same case.
				if (StateMachine.CurrentState == null)
				{
					return System.Windows.Input.Cursors.Arrow;
				}
				return StateMachine.CurrentState.Cursor;
			}
		}

		protected internal InteractorResponse Response
		{
			get
			{
				if (StateMachine.CurrentState == null)
				{
					return InteractorResponse.NoInterest;
				}
				return StateMachine.CurrentState.Response;
			}
		}

		protected StateMachine<InteractionState> StateMachine
		{
			get
			{
				return m_StateMachine;
			}
		}

    protected bool IsMouseCaptured => MyScene.Interaction.InteractionDevice.HasMouseCapture();

    public virtual void ProcessEvent(InputEvent e)
		{
			m_StateMachine.ProcessEvent(e);
		}

    protected void CaptureMouse()
    {
			MyScene.Interaction.InteractionDevice.CaptureMouse();
		}

		protected InteractionState CreateState(Cursor cursor, InteractorResponse response, string description)
		{
			var newState = StateMachine.CreateState();
			newState.Cursor = cursor;
			newState.Response = response;
			newState.Description = description;
			return newState;
		}

		/// <summary>
		/// A state made with its cursor alone shows no interest (NoInterest), so it keeps no other
		/// interactor from the events.
		/// </summary>
		protected InteractionState CreateState(Cursor cursor, InteractorResponse response = InteractorResponse.NoInterest)
		{
			string description = cursor + "_" + response;
			return CreateState(cursor, response, description);
		}

		protected void CreateTransition<TEvent>(InteractionState start, InteractionState end, System.Func<TEvent, bool> canExecute, System.Action<TEvent> handler = null)
		 where TEvent : InputEvent
		{
			StateMachine.CreateTransition<TEvent>(start, end, canExecute, handler);
		}

		protected void ReleaseMouseCapture()
		{
			MyScene.Interaction.InteractionDevice.ReleaseMouseCapture();
		}

		protected void SetInitialState(InteractionContext context, InteractionState state)
		{
			// One initial state per context; registering a context again replaces its state.
			if (m_mapContextToStates.ContainsKey(context))
			{
				m_mapContextToStates[context] = state;
			}
			else
			{
				m_mapContextToStates.Add(context, state);
			}
		}

		internal void SetInteractionContextInternal(InteractionContext context)
		{
			// A null context, or one with no registered state, clears the machine's initial state.
			if (context != null && m_mapContextToStates.ContainsKey(context))
			{
				this.StateMachine.SetInitialState(m_mapContextToStates[context]);
			}
			else
			{
				this.StateMachine.SetInitialState(null);
			}
		}

		protected bool IsUpdateDelayed
		{
			get
			{
				// _delayedUpdateTime is in milliseconds, as it feeds Timer.Interval; zero or less
				// means affected scenes update right away.
				return _delayedUpdateTime > 0;
			}
		}

		protected void StartDelayedUpdateTimer()
		{
			if (_timer == null)
			{
				_timer = new Timer();
				_timer.Elapsed += _timerElapsedHandler.Handler;
			  _timerHandlerInstalled = true;
			}

			// The timer is one-shot, and setting Interval while it runs restarts the countdown.
			// Calls within the delay therefore postpone the update: with 200 ms, calls at 0 and
			// 150 ms lead to one update at about 350 ms.
			_timer.AutoReset = false;
			_timer.Interval = _delayedUpdateTime;
			_timer.Start();
		}

		protected virtual void UpdateAffectedScenes()
		{
			Scene.RenderVisibleScenes();
		}

		protected virtual void UpdateDirectScenes()
		{
			MyScene.RenderScene();
		}

		protected void UpdateScenesInTwoPhases()
		{
			// The own scene always renders at once; visible scenes follow either immediately or
			// after the delay.
			UpdateDirectScenes();
			if (IsUpdateDelayed)
			{
				StartDelayedUpdateTimer();
			}
			else
			{
				UpdateAffectedScenes();
			}
		}

		private void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed runs on a thread-pool thread, so the update is handed to the interaction
			// device through the controller's AsyncInvoke.
			_timer.Stop();
			MyScene.Interaction.AsyncInvoke(new System.Threading.ThreadStart(UpdateAffectedScenes));
		}
	}

	public abstract class Interactor<TScene> : Interactor, ISceneType<TScene>
		where TScene : Scene
	{
		protected Interactor(PriorityInfo priority, TScene scene)
			: base(priority, scene)
		{
			// m_Scene keeps the scene with its concrete type, so subclasses reach TScene members
			// without a cast.
			m_Scene = scene;
		}

		public TScene MyScene => m_Scene;

	  protected internal readonly TScene m_Scene;
	}
}

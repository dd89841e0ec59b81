using System;
using System.Collections.Generic;
using System.Timers;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.Input;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Scenes3D.StateMachine;

namespace VelnoLin.Presentation.Model.Interaction
{
    /// <summary>
    /// Base class for all interactors to implement behavior for queries and manipulations on a scene.
    /// </summary>
    public abstract class Interactor : InteractorBase
    {
        /// <summary>
        /// The <see cref="InteractionContext"/> to <see cref="InteractionState"/> mapping.
        /// </summary>
        private readonly Dictionary<InteractionContext, InteractionState> m_mapContextToStates =
            new Dictionary<InteractionContext, InteractionState>();

        /// <summary>
        /// The <see cref="StateMachine{TState}"/> that defines the states and actions of this <see cref="Interactor"/>.
        /// </summary>
        private readonly StateMachine<InteractionState> m_stateMachine = new StateMachine<InteractionState>();

        /// <summary>
        /// The handler to be attached to the system event for timer expiration.
        /// </summary>
        private readonly WeakEventHandler<ElapsedEventArgs> _timerElapsedHandler;

        /// <summary>
        /// Indicates whether the <see cref="TimerElapsed(object,ElapsedEventArgs)"/> was attached to the
        /// timer expiration system event.
        /// </summary>
        private bool _timerHandlerInstalled;

        /// <summary>
        /// Specifies the time by which updates are delayed to prevent heavy traffic.
        /// </summary>
        protected int _delayedUpdateTime;

        /// <summary>
        /// Allows better performance by delaying actions and avoid heavy traffic.
        /// </summary>
        private Timer? _timer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Interactor"/> class.
        /// </summary>
        /// <param name="priority">The priority of this interactor.</param>
        /// <param name="context">The interaction host of this interactor.</param>
        protected Interactor(PriorityInfo priority, IInteractionHost context) : base(priority, context)
        {
            _timerElapsedHandler = new WeakEventHandler<ElapsedEventArgs>(TimerElapsed);
        }

        /// <summary>
        /// Gets the interaction currently performed by this interactor.
        /// </summary>
        protected internal IInteraction Interaction => StateMachine.CurrentState != null ? StateMachine.CurrentState.Interaction : new NoSpecificInteraction();

        /// <summary>
        /// Gets a value indicating whether this interactor is interested into the current event.
        /// </summary>
        protected internal InteractorResponse Response => StateMachine.CurrentState?.Response ?? InteractorResponse.NoInterest;

        /// <summary>
        /// Gets the state machine managed within this interactor.
        /// </summary>
        protected StateMachine<InteractionState> StateMachine => m_stateMachine;

        /// <summary>
        /// Gets a value indicating whether the mouse is active and currently captured by this handler.
        /// </summary>
        protected bool IsMouseCaptured => Controller.InteractionDevice.HasMouseCapture();

        /// <summary>
        /// Processes incoming input events by processing it through the state machine.
        /// </summary>
        /// <param name="e">An input from the mouse pointer or keyboard.</param>
        public virtual void ProcessEvent(InputEvent e)
        {
            // Input reaches the subclass only through the transitions registered on the state
            // machine, so an override that skips this call leaves the interactor deaf to the
            // event.
            StateMachine.ProcessEvent(e);
        }

        /// <summary>
        /// Requests an exclusive mouse capture for this interactor.
        /// </summary>
        protected void CaptureMouse()
        {
            // Capture goes through the shared interaction device rather than this object, so only
            // one interactor at a time can hold it, and IsMouseCaptured reflects the device, not
            // which interactor requested capture.
            Controller.InteractionDevice.CaptureMouse();
        }

        /// <summary>
        /// Creates a new state in the state machine of this interactor.
        /// </summary>
        /// <param name="interaction">Interaction represented by this state.</param>
        /// <param name="response">Desired response to incoming messages.</param>
        /// <param name="description">Textual description of this state.</param>
        /// <returns>A new state instance.</returns>
        protected InteractionState CreateState(IInteraction interaction, InteractorResponse response, string description)
        {
            // The state belongs to this interactor's state machine from creation, so transitions
            // can only link states made through this method.
            InteractionState resultState = StateMachine.CreateState();

            resultState.Interaction = interaction;
            resultState.Response = response;
            resultState.Description = description;

            return resultState;
        }

        /// <summary>
        /// Creates a new state in the state machine of this interactor.
        /// </summary>
        /// <param name="interaction">Interaction represented by this state.</param>
        /// <param name="response">Desired response to incoming messages.</param>
        /// <returns>A new state instance.</returns>
        protected InteractionState CreateState(IInteraction interaction, InteractorResponse response)
        {
            // The response name serves as the description, so two states with the same response
            // share the same description text.
            return CreateState(interaction, response, response.ToString()!);
        }

        /// <summary>
        /// Creates a transition in the state machine of this interactor.
        /// </summary>
        /// <param name="start">State in which to start.</param>
        /// <param name="end">State in which to end.</param>
        /// <param name="canFireEvent">Input predicate indicating validity of the input.</param>
        /// <param name="onEvent">The input handler.</param>
        /// <typeparam name="TEvent">The type of event to handle as part of this handler.</typeparam>
        protected void CreateTransition<TEvent>(InteractionState start, InteractionState end, Func<TEvent, bool> canFireEvent,
            Action<TEvent> onEvent) where TEvent : InputEvent
        {
            // The state machine's handling of this transition decides, on each event of type
            // TEvent while in start, whether the handler runs and the machine moves to end.
            StateMachine.CreateTransition(start, end, canFireEvent, onEvent);
        }

        /// <summary>
        /// Releases the mouse from exclusive capture if currently captured.
        /// </summary>
        protected void ReleaseMouseCapture()
        {
            // This goes through the same shared device as CaptureMouse, so it affects capture
            // regardless of which interactor requested it.
            Controller.InteractionDevice.ReleaseMouseCapture();
        }

        /// <summary>
        /// Defines an initial state associated with a an interaction context.
        /// </summary>
        /// <param name="context">The context in which the initial state is to be set.</param>
        /// <param name="state">The state to be initial in the specified context.</param>
        protected void SetInitialState(InteractionContext context, InteractionState state)
        {
            // A later call for the same context replaces the earlier state instead of throwing, so
            // subclasses may re-register a context.
            if (m_mapContextToStates.ContainsKey(context))
            {
                m_mapContextToStates[context] = state;
            }
            else
            {
                m_mapContextToStates.Add(context, state);
            }
        }

        /// <summary>
        /// Sets the interaction context of the interactor. This is used with different interaction states.
        /// </summary>
        /// <param name="context">The new interaction context.</param>
        internal void SetInteractionContextInternal(InteractionContext context)
        {
            // A null context or one never registered with SetInitialState clears the initial state
            // instead of throwing, which leaves the interactor without a state for that context.
            if (context != null && m_mapContextToStates.ContainsKey(context))
            {
                // Only the initial state is set here; states reached later depend on the
                // transitions that were created.
                StateMachine.SetInitialState(m_mapContextToStates[context]);
            }
            else
            {
                StateMachine.SetInitialState(null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether scene updates are delayed with a timer.
        /// </summary>
        protected bool IsUpdateDelayed => _delayedUpdateTime > 0;

        /// <summary>
        /// Starts the timer associated with the delayed updated.
        /// </summary>
        protected void StartDelayedUpdateTimer()
        {
            // The timer is built and subscribed once and then reused, so repeated calls do not
            // stack Elapsed subscriptions.
            if (_timer == null)
            {
                _timer = new Timer();
                _timer.Elapsed += _timerElapsedHandler.Handler;
                _timerHandlerInstalled = true;
            }

            // With one-shot timing, Elapsed is raised at most once per Start.
            _timer.AutoReset = false;
            // Interval is reread on every start, so a change to _delayedUpdateTime applies to the
            // next delay. This point is reached only when IsUpdateDelayed holds, so the value is
            // above zero. For example, 250 means a delay of 250 ms.
            _timer.Interval = _delayedUpdateTime;
            // Restarting a running timer resets its countdown, so a burst of calls produces one
            // expiry after the last one.
            _timer.Start();
        }

        /// <summary>
        /// Updates the scenes affected by the interaction implemented by this interactor.
        /// </summary>
        protected virtual void UpdateAffectedScenes()
        {
        }

        /// <summary>
        /// Updates the scenes directly modified by the interaction implemented by this interactor.
        /// </summary>
        protected virtual void UpdateDirectScenes()
        {
        }

        /// <summary>
        /// Updates the result when an action was extensive and was delayed by some time to avoid spikes.
        /// </summary>
        protected void UpdateScenesInTwoPhases()
        {
            // Directly modified scenes are always refreshed at once; only the affected scenes may
            // be postponed.
            UpdateDirectScenes();
            // A delay of zero or less disables the timer path entirely.
            if (IsUpdateDelayed)
            {
                StartDelayedUpdateTimer();
            }
            else
            {
                // Without a delay, affected scenes update synchronously right after the direct
                // ones.
                UpdateAffectedScenes();
            }
        }

        /// <summary>
        /// Managed the handling of timers to avoid spiky updates.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An object containing information about the event.</param>
        private void TimerElapsed(object? sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
            _timer?.Stop();
        }
    }
}

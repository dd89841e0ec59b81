using System;
using System.Collections.Generic;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Presentation.Scenes3D.StateMachine;
using Xunit;

namespace Fenterix.Tests
{
    public class InteractionStateMachineTests
    {
        private class OtherEvent : InputEvent { }

        private static TouchEvent Touch(TouchEvent.TouchAction action, int x) => new TouchEvent(action, 1, x, 0, EventArgs.Empty);

        [Fact]
        public void ADragMovesToItsStateOnPressAndRunsItsHandlerOnEachMoveWhileStayingThere()
        {
            var machine = new StateMachine<InteractionState>();
            var idle = machine.CreateState();
            var drag = machine.CreateState();
            var seen = new List<int>();
            machine.CreateTransition<TouchEvent>(idle, drag, e => e.Action == TouchEvent.TouchAction.Down, e => seen.Add(e.X));
            machine.CreateTransition<TouchEvent>(drag, drag, e => e.Action == TouchEvent.TouchAction.Move, e => seen.Add(e.X));
            machine.CreateTransition<TouchEvent>(drag, idle, e => e.Action == TouchEvent.TouchAction.Up, null);
            machine.SetInitialState(idle);

            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Move, 5));
            Assert.Same(idle, machine.CurrentState);

            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Down, 1));
            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Move, 2));
            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Move, 3));
            Assert.Same(drag, machine.CurrentState);

            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Up, 4));
            Assert.Same(idle, machine.CurrentState);
            Assert.Equal(new[] { 1, 2, 3 }, seen);
        }

        [Fact]
        public void AnEventOfAnotherTypePassesTheTransitionsOfATypeBy()
        {
            var machine = new StateMachine<InteractionState>();
            var idle = machine.CreateState();
            var next = machine.CreateState();
            machine.CreateTransition<TouchEvent>(idle, next, null, null);
            machine.SetInitialState(idle);

            machine.ProcessEvent(new OtherEvent());
            Assert.Same(idle, machine.CurrentState);

            machine.ProcessEvent(Touch(TouchEvent.TouchAction.Down, 0));
            Assert.Same(next, machine.CurrentState);
        }

        [Fact]
        public void OnlyTheMachinesOwnStatesTakeTransitionsOrStartIt()
        {
            var machine = new StateMachine<InteractionState>();
            var own = machine.CreateState();
            var foreign = new StateMachine<InteractionState>().CreateState();

            Assert.Throws<InvalidOperationException>(() => machine.CreateTransition<TouchEvent>(own, foreign, null, null));
            Assert.Throws<ArgumentNullException>(() => machine.CreateTransition<TouchEvent>(null, own, null, null));
            Assert.Throws<InvalidOperationException>(() => machine.SetInitialState(foreign));
        }
    }
}

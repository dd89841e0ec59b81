using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Presentation.Model.Selection;
using Xunit;

namespace Fenterix.Tests
{
    public class InteractionControllerTests
    {
        private class Host : IInteractionHost
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public IInteraction Interaction { get; private set; }
            public bool CanHandleInteraction(IInteraction interaction) => false;
            public void SetInteraction(IInteraction interaction) => Interaction = interaction;
        }

        /// <summary>Idle until a touch goes down, then in a state with the given response until it goes up.</summary>
        private class TouchInteractor : Interactor
        {
            public readonly List<TouchEvent.TouchAction> Seen = new List<TouchEvent.TouchAction>();

            public TouchInteractor(double priority, IInteractionHost host, InteractorResponse activeResponse)
                : base(new PriorityInfo(priority), host)
            {
                var idle = CreateState(new NoSpecificInteraction(), InteractorResponse.NoInterest);
                var active = CreateState(new NoSpecificInteraction(), activeResponse);
                CreateTransition<TouchEvent>(idle, active, e => e.Action == TouchEvent.TouchAction.Down, e => Seen.Add(e.Action));
                CreateTransition<TouchEvent>(active, active, e => e.Action == TouchEvent.TouchAction.Move, e => Seen.Add(e.Action));
                CreateTransition<TouchEvent>(active, idle, e => e.Action == TouchEvent.TouchAction.Up, e => Seen.Add(e.Action));
                SetInitialState(InteractionContexts.SelectContext, idle);
            }
        }

        private static TouchEvent Touch(TouchEvent.TouchAction action) => new TouchEvent(action, 1, 0, 0, EventArgs.Empty);

        private static InteractionController Controller(Host host) =>
            new InteractionController(host, new SelectionController()) { Context = new SharedInteractionContext(InteractionContexts.SelectContext) };

        [Fact]
        public void TheHighestResponsibleInteractorTakesTheEventAndKeepsTheFollowingOnesUntilItLetsGo()
        {
            var host = new Host();
            var controller = Controller(host);
            var low = new TouchInteractor(1, host, InteractorResponse.Responsible);
            var high = new TouchInteractor(5, host, InteractorResponse.Responsible);
            controller.AddInteractor(low);
            controller.AddInteractor(high);

            controller.ProcessEvent(Touch(TouchEvent.TouchAction.Down));
            controller.ProcessEvent(Touch(TouchEvent.TouchAction.Move));

            Assert.Equal(new[] { TouchEvent.TouchAction.Down, TouchEvent.TouchAction.Move }, high.Seen.ToArray());
            Assert.Empty(low.Seen);

            // The release still goes to the interactor that holds the drag.
            controller.ProcessEvent(Touch(TouchEvent.TouchAction.Up));
            Assert.Equal(TouchEvent.TouchAction.Up, high.Seen[2]);
            Assert.Empty(low.Seen);
        }

        [Fact]
        public void AnInteractorThatOnlyChangesTheCursorLetsTheSearchGoOn()
        {
            var host = new Host();
            var controller = Controller(host);
            var low = new TouchInteractor(1, host, InteractorResponse.Responsible);
            var high = new TouchInteractor(5, host, InteractorResponse.CursorChange);
            controller.AddInteractor(low);
            controller.AddInteractor(high);

            controller.ProcessEvent(Touch(TouchEvent.TouchAction.Down));

            Assert.Equal(new[] { TouchEvent.TouchAction.Down }, high.Seen.ToArray());
            Assert.Equal(new[] { TouchEvent.TouchAction.Down }, low.Seen.ToArray());
        }

        [Fact]
        public void AnInteractorRemovedByTypeLeavesTheGroupAndGetsNoMoreEvents()
        {
            var host = new Host();
            var controller = Controller(host);
            var interactor = new TouchInteractor(1, host, InteractorResponse.Responsible);
            controller.AddInteractor(interactor);

            Assert.True(controller.RemoveInteractor(typeof(TouchInteractor)));
            Assert.False(controller.RemoveInteractor(typeof(TouchInteractor)));
            controller.ProcessEvent(Touch(TouchEvent.TouchAction.Down));

            Assert.Empty(interactor.Seen);
            Assert.Empty(controller.Children);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class SidexisStepsTests
    {
        private sealed class InlineDispatcher : IUIDispatcherContext
        {
            public bool IsDispatchRequired => false;
            public bool IsUIThread(Thread possibleUiThread) => true;
            public void BeginInvoke(Action action) => action();
            public void Invoke(Action action) => action();
            public void ForceApplicationEvents() { }
        }

        private sealed class HomeScreen : IHomeWorkflowStepContext
        {
            public readonly List<Guid?> Shown = new List<Guid?>();
            public bool CanShowHomeScreen { get; set; } = true;
            public void ShowHomeScreen(Guid? orderToSelect = null) => Shown.Add(orderToSelect);
        }

        [Fact]
        public void GoingHomeShowsTheHomeScreenWithTheOrderOfThePayloadSelected()
        {
            var screen = new HomeScreen();
            var manager = new WorkflowManager(() => new IWorkflowStep[] { new HomeWorkflowStep(() => screen) }, new InlineDispatcher());
            var order = Guid.NewGuid();

            manager.PerformWorkflowStep<HomeWorkflowStep>();
            manager.PerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order));

            Assert.Equal(new Guid?[] { null, order }, screen.Shown);

            screen.CanShowHomeScreen = false;
            Assert.False(manager.CanPerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order)));
            Assert.Throws<CannotPerformWorkflowStepException>(() => manager.PerformWorkflowStep<HomeWorkflowStep>());
        }
    }
}

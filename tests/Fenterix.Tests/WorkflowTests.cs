using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Emigration;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspceNavigation;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    public class WorkflowTests
    {
        /// <summary>
        /// The UI dispatcher of a test: the work runs on the calling thread.
        /// </summary>
        internal sealed class InlineDispatcher : IUIDispatcherContext
        {
            public bool IsDispatchRequired => false;
            public bool IsUIThread(Thread possibleUiThread) => true;
            public void BeginInvoke(Action action) => action();
            public void Invoke(Action action) => action();
            public void ForceApplicationEvents() { }
        }

        private class Step : IWorkflowStep<string>
        {
            private readonly List<string> _log;

            public Step(List<string> log) { _log = log; }

            public bool MayTerminate { get; set; } = true;
            public bool MayPerform { get; set; } = true;
            public Action DuringPerform { get; set; }
            public string LastInput { get; private set; }

            public bool CanTerminate() => MayTerminate;
            public bool CanPerform() => MayPerform;
            public bool CanPerform(string input) => MayPerform && input != null;

            public void Perform()
            {
                _log.Add(GetType().Name + " performs");
                DuringPerform?.Invoke();
            }

            public void Perform(string input)
            {
                LastInput = input;
                Perform();
            }

            public void OnTerminated() => _log.Add(GetType().Name + " terminated");
        }

        private sealed class HomeStep : Step { public HomeStep(List<string> log) : base(log) { } }

        private sealed class SearchStep : Step { public SearchStep(List<string> log) : base(log) { } }

        private sealed class UnregisteredStep : Step { public UnregisteredStep(List<string> log) : base(log) { } }

        [Fact]
        public void StepsTakeTurnsTheOldOneEndingBeforeTheNewOnePerforms()
        {
            var log = new List<string>();
            var home = new HomeStep(log);
            var search = new SearchStep(log);
            var manager = new WorkflowManager(() => new IWorkflowStep[] { home, search }, new InlineDispatcher());
            var changes = new List<ActiveWorkflowChangedEvent>();
            manager.ActiveWorkflowChanged += change =>
            {
                log.Add("changed");
                changes.Add(change);
            };

            Assert.True(manager.CanPerformWorkflowStep<HomeStep>());
            manager.PerformWorkflowStep<HomeStep>();
            manager.PerformWorkflowStep<SearchStep, string>("Miller");

            Assert.Same(search, manager.ActiveWorkflowStep);
            Assert.Equal("Miller", search.LastInput);
            Assert.Equal(new[] { "changed", "HomeStep performs", "HomeStep terminated", "changed", "SearchStep performs" }, log);
            Assert.Null(changes[0].PreviousActiveWorkflowStep);
            Assert.Same(home, changes[1].PreviousActiveWorkflowStep);
            Assert.Same(search, changes[1].ActiveWorkflowStep);
        }

        [Fact]
        public void AStepThatMayNotEndOrAnOffWorkflowKeepsTheNextStepOut()
        {
            var log = new List<string>();
            var home = new HomeStep(log);
            var search = new SearchStep(log);
            var manager = new WorkflowManager(() => new IWorkflowStep[] { home, search }, new InlineDispatcher());
            manager.PerformWorkflowStep<HomeStep>();

            home.MayTerminate = false;
            Assert.False(manager.CanPerformWorkflowStep<SearchStep>());
            home.MayTerminate = true;
            Assert.False(manager.CanPerformWorkflowStep<SearchStep, string>(null));

            var switches = new List<bool>();
            manager.EnableWorkflowChanged += switches.Add;
            manager.DisableWorkflow();
            Assert.False(manager.CanPerformWorkflowStep<SearchStep>());
            manager.EnableWorkflow();
            Assert.True(manager.CanPerformWorkflowStep<SearchStep>());
            Assert.Equal(new[] { false, true }, switches);

            search.MayPerform = false;
            Assert.Throws<CannotPerformWorkflowStepException>(() => manager.PerformWorkflowStep<SearchStep>());
            Assert.Same(home, manager.ActiveWorkflowStep);
        }

        [Fact]
        public void AStepCannotPerformAgainWhileItPerformsNorCanAnUnregisteredOne()
        {
            var log = new List<string>();
            var home = new HomeStep(log);
            var manager = new WorkflowManager(() => new IWorkflowStep[] { home }, new InlineDispatcher());
            home.DuringPerform = () => manager.PerformWorkflowStep<HomeStep>();

            Assert.Throws<CannotPerformWorkflowStepException>(() => manager.PerformWorkflowStep<HomeStep>());

            home.DuringPerform = () => Assert.False(manager.CanPerformWorkflowStep<HomeStep>());
            manager.PerformWorkflowStep<HomeStep>();
            Assert.Null(manager.TryRetrieveWorkflowStep<UnregisteredStep>());
            Assert.Throws<FenterixInvalidOperationException>(() => manager.CanPerformWorkflowStep<UnregisteredStep>());
        }

        [Fact]
        public void AnExclusiveWorkflowKeepsOthersOutUntilItIsDisposed()
        {
            var browser = new ExclusiveWorkflow(null);
            var second = new ExclusiveWorkflow(null);
            Assert.True(browser.TryEnter("exposure running", 0));
            try
            {
                Assert.False(second.TryEnter("other", 50));
                Assert.Equal("exposure running", ExclusiveWorkflow.RunningWorkflowMessageText);
            }
            finally
            {
                browser.Dispose();
            }
            Assert.True(second.TryEnter("other", 0));
            second.Dispose();
            Assert.Null(ExclusiveWorkflow.RunningWorkflowMessageText);
        }

        [Fact]
        public void AWorkspaceRegisteredForNavigationGivesBackItsNameAndIconAndItsCategory()
        {
            var resources = new UiResourceRegistrar();
            var registrar = new MediaWorkspaceNavigationRegistrar(resources);
            var exam = new WorkspaceCategoryInfo("Exam", "IconExam", null, "Phase");

            registrar.RegisterWorkspaceForMediaWorkspaceNavigation("Lightdesk", exam, "Light desk", "IconLightDesk");

            var set = registrar.GetUiDescriptionSet("Lightdesk");
            Assert.Equal(("Light desk", "IconLightDesk"), (set.DisplayName, set.IconResourceKey));
            Assert.Same(exam, resources.GetUiDescriptionSet<WorkspaceCategoryInfo>("Lightdesk"));
            Assert.Null(registrar.GetUiDescriptionSet("Examination3D"));
        }

        [Fact]
        public void TheEmigrationSectionSurvivesTheXmlRoundTripOfItsConfiguration()
        {
            var configuration = new EmigrationConfiguration();
            configuration.SiFileDbIni_EmigrationSection["ImagePath"] = @"C:\XG\Images";
            configuration.SiFileDbIni_EmigrationSection["Station"] = "ROOM 1";
            var serializer = new XmlSerializer(typeof(EmigrationConfiguration));

            var text = new StringWriter();
            serializer.Serialize(text, configuration);
            var read = (EmigrationConfiguration)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(2, read.SiFileDbIni_EmigrationSection.Count);
            Assert.Equal(@"C:\XG\Images", read.SiFileDbIni_EmigrationSection["ImagePath"]);
            Assert.Equal("ROOM 1", read.SiFileDbIni_EmigrationSection["Station"]);

            var empty = (EmigrationConfiguration)serializer.Deserialize(new StringReader(Serialize(serializer, new EmigrationConfiguration())));
            Assert.Empty(empty.SiFileDbIni_EmigrationSection);
        }

        private static string Serialize(XmlSerializer serializer, object value)
        {
            var text = new StringWriter();
            serializer.Serialize(text, value);
            return text.ToString();
        }
    }
}

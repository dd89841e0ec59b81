using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Evvovik.Presentation.MediaWorkspaceNavigation;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
using VelnoLin.Api.NotificationService.V1;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using ImpromptuInterface;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.MediaManagement.Contracts.Locking;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;

namespace Fenterix.Tests
{
    // The session model publishes process-wide events (the current workspace) that the light desk's toolbar test hears,
    // so its tests run in that test's collection.
    [Collection("SQLite data layer")]
    public class SidexisStepsTests
    {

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
            var manager = new WorkflowManager(() => new IWorkflowStep[] { new HomeWorkflowStep(() => screen) }, new WorkflowTests.InlineDispatcher());
            var order = Guid.NewGuid();

            manager.PerformWorkflowStep<HomeWorkflowStep>();
            manager.PerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order));

            Assert.Equal(new Guid?[] { null, order }, screen.Shown);

            screen.CanShowHomeScreen = false;
            Assert.False(manager.CanPerformWorkflowStep<HomeWorkflowStep, HomePayload>(new HomePayload(order)));
            Assert.Throws<CannotPerformWorkflowStepException>(() => manager.PerformWorkflowStep<HomeWorkflowStep>());
        }

        /// <summary>
        /// The examination step of Evvovik.Sidexis.Business.Common.Contracts.Workflow over the workflow manager, as DisplayMediaWorkflowStep and the workspace list
        /// reach it through ShowCurrentWorkspaceWorkflow: performing it shows the session's workspace, and while it is
        /// active, each later call shows the workspace that is current then.
        /// </summary>
        [Fact]
        public void TheExaminationStepShowsItsWorkspaceAndWhileActiveTheNewlyCurrentOne()
        {
            var (shown, session, first, second, sessions, manager) = TwoWorkspacesOverTheExaminationStep();
            session.CurrentMediaWorkspace = first;
            var showCurrentWorkspace = new ShowCurrentWorkspaceWorkflow(manager, sessions);

            Assert.True(showCurrentWorkspace.TryExecute());
            Assert.IsType<ExaminationWorkflowStep>(manager.ActiveWorkflowStep);
            Assert.Equal(new[] { first }, shown);

            session.CurrentMediaWorkspace = second;
            Assert.True(showCurrentWorkspace.TryExecute());
            Assert.Equal(new[] { first, second }, shown);
        }

        /// <summary>
        /// Media that cannot be locked are not shown, and the display step still releases the thread that waits for it
        /// (the media displayer after an acquisition).
        /// </summary>
        [Fact]
        public void TheDisplayStepReleasesItsWaiterWhenTheMediaCannotBeLocked()
        {
            var locks = new ProgramsTests.Calls();
            locks.Answers["TryLockMedia"] = args => new Unlocked();
            var payload = new DisplayMediaPayload(new IMediaSummaryContainer[0]);

            new DisplayMediaWorkflowStep(LoggerService.GetInstance(), null, null, null, null, null, null, null, locks.ActLike<IMediaLockHelper>(), null, null)
                .Perform(payload);

            var signalled = (ManualResetEvent)typeof(DisplayPayload).GetField("_waitEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(payload);
            Assert.True(signalled.WaitOne(TimeSpan.FromSeconds(10)));
        }

        private sealed class Unlocked : IAggregatedMediaLockHelperLease
        {
            public bool WasSuccessful => false;
            public IReadOnlyCollection<IMediaLockHelperLease> Leases => null;
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Closing the current workspace (as the workspace list's CloseItem does, which then selects the one before it)
        /// leaves no workspace current: the caller chooses the next one.
        /// </summary>
        [Fact]
        public void RemovingTheCurrentWorkspaceLeavesTheChoiceOfTheNextToTheCaller()
        {
            var session = Session();
            var first = Workspace(new List<IMediaWorkspaceModel>());
            var second = Workspace(new List<IMediaWorkspaceModel>());
            session.Add(first);
            session.Add(second);
            session.CurrentMediaWorkspace = second;

            session.Remove(second);

            Assert.Equal(new[] { first }, session.OpenMediaWorkspaces);
            Assert.Null(session.CurrentMediaWorkspace);
        }

        /// <summary>
        /// Hiding, erasing or moving the media of the current one of two open workspaces, whose frames cannot be taken out,
        /// closes it (VelnoLin.Shell's hide and erase workflows, Evvovik.Presentation.PatientManagement's helper for moved media; Mono cannot make media, whose contracts
        /// hold WPF types, so their code is read): each then has the show workflow take the next, which makes the other
        /// workspace current and shows it through the examination step, as closing by shortcut does; it does so once it
        /// closed all that it closes (no session Remove follows the call), so as not to show one that it closes next.
        /// </summary>
        [Fact]
        public void ClosingTheCurrentWorkspaceForItsMediaShowsTheOther()
        {
            var (shown, session, first, second, sessions, manager) = TwoWorkspacesOverTheExaminationStep();
            session.CurrentMediaWorkspace = second;

            session.Remove(second);
            new ShowCurrentWorkspaceWorkflow(manager, sessions).TryExecuteNextWhenNoneCurrent();

            Assert.Same(first, session.CurrentMediaWorkspace);
            Assert.IsType<ExaminationWorkflowStep>(manager.ActiveWorkflowStep);
            Assert.Equal(new[] { first }, shown);
            var callers = new[] { "VelnoLin.Shell.HideMediaWorkflow", "VelnoLin.Shell.MediaEraserWorkflow", "Evvovik.Presentation.PatientManagement.MediaMovedHelper" };
            Assert.All(callers, caller =>
            {
                var calls = ClientContainerTests.Calls(ExaminationViewsTests.Library.GetType(caller), m => m.Name == nameof(ShowCurrentWorkspaceWorkflow.TryExecuteNextWhenNoneCurrent)).ToList();
                Assert.NotEmpty(calls);
                Assert.DoesNotContain(calls, call => Follows(call).Any(i => i.Operand is MethodReference m && m.Name == "Remove" && m.DeclaringType.Name == nameof(IMediaSessionModel)));
            });
        }

        /// <summary>
        /// The delete check (VelnoLin.Shell.MediaEraserWorkflow.CanDeleteMedia) counts the open workspaces of the tree that the delete
        /// removes (VelnoLin.Business.MediaManagement.MediaManager.DeleteMedia: GetSubtree(model, GetRoot)), the whole tree from its root, also for a
        /// projection, whose specialized subtree is itself (media hold WPF types: their code is read).
        /// </summary>
        [Fact]
        public void TheDeleteCheckCountsTheWorkspacesOfTheTreeThatTheDeleteRemoves()
        {
            MethodDefinition Method(string type, string name) => ExaminationViewsTests.Library.GetType(type).Methods.Single(m => m.Name == name);
            var removed = Method("VelnoLin.Business.MediaManagement.MediaManager", "DeleteMedia").Body.Instructions.Where(i => i.OpCode == OpCodes.Ldvirtftn);
            var checkedTree = Method("VelnoLin.Shell.MediaEraserWorkflow", "CanDeleteMedia").Body.Instructions
                .Where(i => i.Operand is MethodReference m && m.DeclaringType.Name == "IMediaManagerInternal");

            Assert.Equal(removed.Select(i => ((MethodReference)i.Operand).Name), checkedTree.Select(i => ((MethodReference)i.Operand).Name));
        }

        /// <summary>
        /// Hiding, showing, deleting and restoring a medium (VelnoLin.Business.MediaManagement.MediaManager; its code is read, as Mono cannot make media)
        /// return the media's own guids, which the hide and erase workflows above match against their workspaces' media and
        /// frames, and name the root's patient as the patient of the notification, its request and the local event: every
        /// guid that the four read is a patient's.
        /// </summary>
        [Fact]
        public void HidingOrDeletingAMediumNamesItsMediaAndItsPatient()
        {
            var manager = ExaminationViewsTests.Library.GetType("VelnoLin.Business.MediaManagement.MediaManager");
            var changed = manager.Methods.Single(m => m.Name == "ExecuteOperationWithLock").Body.Instructions
                .Where(i => i.OpCode == OpCodes.Ldftn).Select(i => ((MethodReference)i.Operand).Resolve()).Single(m => m.ReturnType.Name == nameof(Guid));
            Assert.Equal(new[] { "get_Guid" }, changed.Body.Instructions.Select(i => (i.Operand as MethodReference)?.Name).Where(name => name != null));
            Assert.All(new[] { "HideMedia", "UnHideMedia", "DeleteMedia", "RestoreMedia" }, name =>
                Assert.All(manager.Methods.Single(m => m.Name == name).Body.Instructions.Where(i => (i.Operand as MethodReference)?.Name == "get_Guid"), guid =>
                {
                    var read = guid.Previous;
                    while (!(read.Operand is MethodReference))
                        read = read.Previous;
                    Assert.Equal("get_Patient", ((MethodReference)read.Operand).Name);
                }));
        }

        /// <summary>
        /// A session with two open workspaces, whose shows are recorded, and a workflow manager with the examination step over it.
        /// </summary>
        private static (List<IMediaWorkspaceModel> shown, MediaSessionModel session, IMediaWorkspaceModelInternal first, IMediaWorkspaceModelInternal second,
            IMediaSessionManager sessions, WorkflowManager manager) TwoWorkspacesOverTheExaminationStep()
        {
            var shown = new List<IMediaWorkspaceModel>();
            var session = Session();
            var first = Workspace(shown);
            var second = Workspace(shown);
            session.Add(first);
            session.Add(second);
            var sessions = TiltHeadTests.StandIn<IMediaSessionManager>(call => call.MethodName == "get_CurrentMediaSession" ? session : null);
            return (shown, session, first, second, sessions, new WorkflowManager(() => new IWorkflowStep[] { new ExaminationWorkflowStep(sessions, null) }, new WorkflowTests.InlineDispatcher()));
        }

        /// <summary>The instructions that can run after the given one in its method (a leave's finally not followed).</summary>
        private static HashSet<Instruction> Follows(Instruction from)
        {
            var seen = new HashSet<Instruction>();
            var next = new Stack<Instruction>(new[] { from });
            while (next.Count > 0)
            {
                var i = next.Pop();
                foreach (var target in (i.Operand as Instruction[] ?? new[] { i.Operand as Instruction }).Concat(
                    i.OpCode.FlowControl == FlowControl.Branch || i.OpCode.FlowControl == FlowControl.Return || i.OpCode.FlowControl == FlowControl.Throw ? new Instruction[0] : new[] { i.Next }))
                    if (target != null && seen.Add(target))
                        next.Push(target);
            }
            return seen;
        }

        /// <summary>
        /// The workspace list (Evvovik.Presentation.MediaWorkspaceNavigation) of a session that becomes current with its workspaces, as a restored one does (its
        /// workspaces were added before the session manager made it current): the list shows them.
        /// </summary>
        [Fact]
        public void TheWorkspaceListShowsTheWorkspacesOfASessionThatBecomesCurrent()
        {
            ModuleResourceDictionaryTests.RegisterPackScheme();
            IMediaSessionModel current = null;
            var sessions = TiltHeadTests.StandIn<IMediaSessionManager>(call => call.MethodName == "get_CurrentMediaSession" ? current : null);
            var restored = Session();
            var events = new FenterixEventAggregator();
            var list = new MediaWorkspaceNavigationViewModel(events, sessions, new NotifyPropertyChangedListener(), new WorkflowTests.InlineDispatcher(),
                TiltHeadTests.StandIn<IMediaWorkspaceNavigationRegistrar>(call => null), new ShowCurrentWorkspaceWorkflow(null, sessions),
                TiltHeadTests.StandIn<INotificationClient>(call => null));
            var first = Workspace(new List<IMediaWorkspaceModel>());
            var second = Workspace(new List<IMediaWorkspaceModel>());
            restored.Add(first);
            restored.Add(second);

            current = restored;
            events.GetEvent<CurrentMediaSessionChangedEvent>().Publish(new CurrentMediaSessionChangedEventArgs(null, restored, null));

            Assert.Equal(new[] { first, second }, list.Items.Select(item => item.Model));
        }

        /// <summary>
        /// VelnoLin.Business.MediaManagement's session model, for no registered patient. The current workspace's and session's events (one each for the
        /// process) are made without the test's synchronization context, as the light desk's toolbar test makes them, so
        /// that the subscribers on the UI thread of whichever test are called at once.
        /// </summary>
        private static MediaSessionModel Session()
        {
            var events = new FenterixEventAggregator();
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            events.GetEvent<CurrentMediaWorkspaceChangedEvent>();
            events.GetEvent<CurrentMediaSessionChangedEvent>();
            SynchronizationContext.SetSynchronizationContext(context);
            return new MediaSessionModel(null, null, events, TiltHeadTests.StandIn<IPatientRegistrationManager>(call => null));
        }

        /// <summary>A workspace of the examination category that records each time it is shown.</summary>
        private static IMediaWorkspaceModelInternal Workspace(List<IMediaWorkspaceModel> shown)
        {
            IMediaWorkspaceModelInternal workspace = null;
            workspace = TiltHeadTests.StandIn<IMediaWorkspaceModelInternal>(call =>
            {
                if (call.MethodName == "Show")
                    shown.Add(workspace);
                return call.MethodName == "get_LogicalCategoryName" ? "Evvovik"
                    : call.MethodName == "Equals" ? ReferenceEquals(workspace, call.Args[0])
                    : call.MethodName == "GetHashCode" ? 0 : (object)null;
            });
            return workspace;
        }
    }
}

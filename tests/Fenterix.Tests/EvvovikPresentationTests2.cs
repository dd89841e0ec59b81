using System;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Business.MediaDisplay;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Exposure.Client.OrderSource;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using ImpromptuInterface;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;
using ExposureResources = Evvovik.Exposure.Resources.Properties.Resources;
using Calls = Fenterix.Tests.ProgramsTests.Calls;

namespace Fenterix.Tests
{
    /// <summary>
    /// More rules of the Evvovik screens that run without WPF: the light desk's layout choice and how an order is
    /// taken up for acquisition.
    /// </summary>
    // The confirm messages are one event of the process (the aggregators share their events): the tests that tell or
    // read them run in one collection, so that one test's messages never reach another's.
    [Collection("SQLite data layer")]
    public class EvvovikPresentationTests2
    {
        /// <summary>The workflow: allows every step and records what is performed with which payload.</summary>
        private sealed class Workflow : IWorkflowManager
        {
            public List<(Type Step, object Payload)> Performed { get; } = new List<(Type, object)>();
            public event Action<bool> EnableWorkflowChanged { add { } remove { } }
            public event Action<ActiveWorkflowChangedEvent> ActiveWorkflowChanged { add { } remove { } }
            public IWorkflowStep ActiveWorkflowStep => null;
            public bool IsWorkflowEnabled => true;
            public TWorkflowStep TryRetrieveWorkflowStep<TWorkflowStep>() where TWorkflowStep : IWorkflowStep => default;
            public bool CanPerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => true;
            public bool CanPerformWorkflowStep<TStep>() where TStep : IWorkflowStep => true;
            public void PerformWorkflowStep<TStep, TPayload>(TPayload input) where TStep : IWorkflowStep<TPayload> => Performed.Add((typeof(TStep), input));
            public void PerformWorkflowStep<TStep>() where TStep : IWorkflowStep => Performed.Add((typeof(TStep), null));
            public void EnableWorkflow() { }
            public void DisableWorkflow() { }
        }

        private sealed class ZoneTemplate : IZoneLayoutTemplate
        {
            public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize) { }
        }

        private sealed class StackTemplate : IStackLayoutTemplate
        {
            public void Layout(IEnumerable<IMediaFrameModel> frameList, IEnumerable<IPlaceholderModel> placeholders, IEnumerable<LayoutConstraint> constraints, Size workspaceSize) { }
        }

        [Fact]
        public void LightDesk_ArrangesSideBySideAndByToothStateInZones_OverlappedInAStack_ThenLaysOut()
        {
            var zone = new ZoneTemplate();
            var stack = new StackTemplate();
            var adapter = new LightdeskLayoutableFrameAdapter(() => zone, () => stack);
            var calls = new Calls();
            var lightDesk = calls.ActLike<ILightDeskWorkspaceModel>();

            Assert.True(adapter.IsLayoutableFrameHost(lightDesk));
            Assert.False(adapter.IsLayoutableFrameHost(new Calls().ActLike<IMediaWorkspaceBase>()));

            adapter.TryArrangeFramesSideBySide(lightDesk);
            adapter.TryArrangeFramesByToothState(lightDesk);
            adapter.TryArrangeFramesOverlapped(lightDesk);

            Assert.Equal(new[] { "SetLayout", "RequestLayout", "SetLayout", "RequestLayout", "SetLayout", "RequestLayout" },
                calls.Received.ConvertAll(c => c.Name));
            Assert.Same(zone, calls.Received[0].Arguments[0]);
            Assert.Same(zone, calls.Received[2].Arguments[0]);
            Assert.Same(stack, calls.Received[4].Arguments[0]);
        }

        [Fact]
        public void AnAcceptedOrder_OpensItsPatient_ThenTheDeviceSelectionWithTheOrder_AndAFailureIsTold()
        {
            var patientGuid = Guid.NewGuid();
            var orderModel = new OrderModel(null, null) { Patient = new PatientSnapshot(7, patientGuid, "Ada", "Doe", null, Sex.Female) };
            var orderManager = new Calls();
            orderManager.Answers["TryRefreshOrderInternal"] = _ => true;
            var workflow = new Workflow();
            var events = new FenterixEventAggregator();
            var told = new List<string>();
            events.GetEvent<ConfirmMessageEvent>().Subscribe(m => told.AddRange(m.Messages), FenterixThreadOption.PublisherThread, true);
            var processor = new OrderProcessor(orderManager.ActLike<IOrderManager>(), new Calls().ActLike<IMediaDescriptorNameResolver>(), workflow, events, LoggerService.GetInstance());

            processor.ProcessOrderSafe(orderModel, true);

            Assert.Equal(new[] { typeof(PatientRegistrationWorkflowStep), typeof(DeviceSelectionWorkflowStep) }, workflow.Performed.ConvertAll(p => p.Step));
            Assert.Equal(patientGuid, ((RegisterPatientPayload)workflow.Performed[0].Payload).PatientGuid);
            Assert.Same(orderModel, ((DeviceSelectionPayload)workflow.Performed[1].Payload).OrderSource.OrderModel);
            Assert.Empty(told);

            orderManager.Answers["TryRefreshOrderInternal"] = _ => throw new InvalidOperationException();
            processor.ProcessOrderSafe(orderModel, true);
            Assert.Equal(new[] { ExposureResources.ProcessOrderFail }, told);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Exposure.Common.Viewsets;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VelnoLin.Business.OrderManagement;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Viewset;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.Model.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.Services.Contracts.Viewsets;
using VelnoLin.Data.Management.File;
using VelnoLin.Data.Management.NHibernate;
using VelnoLin.Data.OrderManagement;
using VelnoLin.Data.Services.Base;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Services.NotificationService.Standalone;
using VelnoLin.Services.Notifications;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Order = VelnoLin.Tools.Order;
using VelnoLin.Tools.Extensions.Logging;
using Evvovik.Exposure.Client;
using Evvovik.ImportModule.Device;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Workflow;
using Microsoft.Practices.Unity;
using VelnoLin.Business.DeviceManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.PatientManagement;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The exposure's viewset templates on the media share. The server's template synchronizer renders the icons of
    /// new template descriptors, and the client's selection, editor and viewset views hold WPF types, which Mono lacks;
    /// those jobs are followed through the code.
    /// </summary>
    [Collection("SQLite data layer")]
    public class ExposureTests
    {
        private sealed class Sensor : DeviceModelBase
        {
            private readonly IList<IMediaBaseDescriptorModel> _supportedMedia;

            public Sensor(params string[] supportedMedia)
            {
                _supportedMedia = supportedMedia.Select(logicalName => (IMediaBaseDescriptorModel)new MediaBaseDescriptorModel(
                    new MediaBaseDescriptorDto { LogicalName = logicalName }, LoggerService.GetInstance())).ToList();
            }

            public override string Name => "Sensor";
            public override Uri PreviewImage => null;
            public override IDeviceState CurrentState => new DeviceStateModel { State = DeviceState.Ready };
            public override bool CheckAvailability(IOrderModel orderModel) => true;
            public override IList<IMediaBaseDescriptorModel> GetSupportedMedia() => _supportedMedia;
            public override int GetRequiredSpace(string descriptorLogicalName) => 0;
        }

        /// <summary>
        /// The device selection step as the client's container builds it (the step as the 3G application registers it,
        /// its context as the exposure client's module does): it can be performed once the device manager holds a device
        /// (the import device), and for the registered patient it creates the exposure's view model, whose device list
        /// (WPF's CollectionViewSource) stops it under Mono; the view that its Init registers is followed through the code.
        /// </summary>
        [Fact]
        public void TheDeviceSelectionStepShowsTheExposuresSelectionOfTheManagersDevicesForTheRegisteredPatient()
        {
            var layer = new PatientLayer();
            var patient = layer.Create("Dora", null);
            new PatientRegistrationManager(layer.PatientManager, layer.Locker, new VelnoLin.StandardPatientClosable(), layer.Events).RegisterPatient(patient);
            var container = new FenterixContainer(new UnityContainer());
            var devices = new DeviceManager(layer.Events);
            container.RegisterSingletonInstance<IDeviceManager>(devices);
            container.RegisterSingletonInstance(layer.PatientManager);
            container.RegisterSingletonInstance<VelnoLin.Tools.Extensions.Events.Contracts.IFenterixEventAggregator>(layer.Events);
            container.RegisterSingletonInstance<ILoggerService>(LoggerService.GetInstance());
            container.Register<IDeviceState, DeviceStateModel>();
            container.RegisterSingletonInstance<IUIDispatcherContext>(new WorkflowTests.InlineDispatcher());
            container.RegisterSingletonInstance(Absent<ILayoutManager>());
            container.RegisterSingletonInstance(Absent<IHelpManager>());
            container.RegisterSingletonInstance(Absent<IMediaBaseModelToSummaryHelper>());
            container.RegisterSingletonInstance(Absent<IMediaDescriptorNameResolver>());
            container.RegisterSingletonInstance(Absent<IOrderManager>());
            container.RegisterSingletonInstance(Absent<IViewsetQueryService>());
            container.RegisterSingletonInstance(Absent<IConfirmMessageController>());
            container.RegisterSingletonInstance<IWorkflowManager, WorkflowManager>();
            container.RegisterSingletonInstance<IWorkflowStep, DeviceSelectionWorkflowStep>("DeviceSelection");
            // The module's pre-initialization as far as Mono runs it: the settings manager, which Mono cannot load (its
            // WPF icon overload), stops it after the workflow contexts.
            Record.Exception(() => new ExposureClientModule().OnPreInitialization(container));
            var workflow = container.Resolve<IWorkflowManager>();

            Assert.False(workflow.CanPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null));
            devices.RegisterDevice(new ImportDevice(container, layer.Events));
            Assert.True(workflow.CanPerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null));

            var stopped = Assert.Throws<global::Unity.ResolutionFailedException>(() => workflow.PerformWorkflowStep<DeviceSelectionWorkflowStep, DeviceSelectionPayload>(null));
            Assert.Equal(typeof(Evvovik.Exposure.Client.ViewModels.ExposureViewModel).Name, stopped.TypeRequested);
            Assert.StartsWith("PresentationFramework", Assert.IsType<System.IO.FileNotFoundException>(stopped.GetBaseException()).FileName);
        }

        /// <summary>
        /// A service that the step's path takes and that this test does not reach: every call answers the default.
        /// </summary>
        private static T Absent<T>() => TiltHeadTests.StandIn<T>(call => null);

        /// <summary>
        /// The full-mouth (FMX) selection offers a device the stored templates whose boxes all take media that the
        /// device acquires: the server's default templates (stored as the synchronizer stores them on first start) to an
        /// intraoral sensor, a template that also holds an extraoral box only to a device that takes both.
        /// </summary>
        [Fact]
        public void TheFmxSelectionOffersADeviceTheStoredTemplatesWhoseBoxesItAcquires()
        {
            _ = MediaLayerTests.MediaShareFolder.Value;
            var chunks = new ChunkService(new ChunkFileRepository(new VirtualStorage(new MediaShare(), new VirtualStorageLocationProvider(),
                LoggerService.GetInstance())), LoggerService.GetInstance());
            var configuration = typeof(DefaultTemplateSynchronizer).Assembly
                .GetManifestResourceStream("Evvovik.Exposure.Common.Viewsets.Resources.ViewsetTemplateConfiguration.xml").ToViewsetTemplateConfig();
            configuration.Templates.Add(new ViewsetTemplateDto
            {
                AssociatedMediaDescriptorName = "Viewset.XRay2D.Intraoral.Template1",
                ViewBoxes = { new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Intraoral" }, new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Extraoral" } }
            });
            chunks.SaveViewsetTemplateConfiguration(configuration);
            var viewsetQueryService = new ViewsetQueryService(null, null, null, new ViewsetDataService(chunks), null, LoggerService.GetInstance());

            Assert.Equal(new[] { "Viewset.XRay2D.Intraoral.Bitewings", "Viewset.XRay2D.Intraoral.Anteriors" },
                viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Intraoral")).Select(template => template.AssociatedMediaDescriptorName));
            Assert.Empty(viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Extraoral")));
            Assert.Equal(3, viewsetQueryService.GetViewsetTemplatesForDevice(new Sensor("XRay2D.Intraoral", "xray2d.extraoral")).Count);
        }

        /// <summary>
        /// The template editor's save (ViewsetTemplateService) stores templates of a known descriptor with view boxes and a
        /// size, and refuses a list that holds a template without view boxes: nothing of that list is stored.
        /// </summary>
        [Fact]
        public void TheTemplateEditorsSaveStoresValidTemplatesAndRefusesOneWithoutViewBoxes()
        {
            var saved = new List<ViewsetTemplateConfiguration>();
            var viewsets = TiltHeadTests.StandIn<IViewsetDataService>(call =>
            {
                if (call.MethodName == nameof(IViewsetDataService.SaveTemplateConfiguration))
                    saved.Add((ViewsetTemplateConfiguration)call.Args[0]);
                return call.MethodName == nameof(IViewsetDataService.GetTemplateConfiguration) ? new ViewsetTemplateConfiguration() : null;
            });
            var descriptors = TiltHeadTests.StandIn<IMediaBaseDescriptorDataService>(call => new List<MediaBaseDescriptorDto> { new MediaBaseDescriptorDto { LogicalName = "Viewset.User.Mine" } });
            var service = new ViewsetTemplateService(descriptors, viewsets);
            var valid = new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.User.Mine", TotalSize = new Size { Width = 10, Height = 10 } };
            valid.ViewBoxes.Add(new ViewBoxDto { MediaDescriptorLogicalName = "XRay2D.Intraoral" });
            var withoutViewBoxes = new ViewsetTemplateDto { AssociatedMediaDescriptorName = "Viewset.User.Mine", TotalSize = new Size { Width = 10, Height = 10 } };

            service.SaveTemplateConfiguration(new[] { valid });
            Assert.Throws<ArgumentException>(() => service.SaveTemplateConfiguration(new[] { valid, withoutViewBoxes }));

            Assert.Equal(new[] { valid }, Assert.Single(saved).Templates);
        }

        /// <summary>
        /// A network X-ray device (the V5 and the V3 client module's model) hears that its order is completed: the server's order data
        /// service sets the state and publishes the change, the client's order event bridge hands it on as the order state
        /// event, and the device's acquisition context subscribes its order state handler to that event (the context
        /// makes a browser, a WPF control, so its code is read from the library).
        /// </summary>
        [Fact]
        public void TheNetworkDevicesHearTheCompletionOfTheirOrderThatTheServerPublishes()
        {
            var (sessionFactory, error) = DataLayerSqliteTests.Database.Value;
            Assert.Equal(string.Empty, error);
            var receiver = new StandaloneNotificationReceiver();
            var notificationManager = new NotificationManager(new NotificationRegistry(), receiver);
            var orders = new OrderDataService(new NHibernateDataRepository(sessionFactory, LoggerService.GetInstance()),
                notificationManager, new NotificationSendingManager(new StandaloneNotificationSender(receiver)),
                new OrderHelperDataService(new NHibernateDbQueryProvider(sessionFactory)), LoggerService.GetInstance());
            var events = new FenterixEventAggregator();
            var bridge = new OrderEventBridge(new NotificationReceivingManager(receiver), notificationManager, events, LoggerService.GetInstance());
            var received = new BlockingCollection<OrderStateChangedEventData>();
            Action<OrderStateChangedEventData> subscriber = received.Add;
            events.GetEvent<OrderStateChangedEvent>().Subscribe(subscriber, FenterixThreadOption.PublisherThread, true);
            bridge.StartAsync(default).Wait();

            var order = orders.Save(new OrderDto { Guid = Guid.NewGuid(), PatientGuid = Guid.NewGuid(), PatientId = 1, PatientLastName = "Net", PatientSex = Sex.Male,
                PatientBirthDate = new DateTime(1970, 1, 1), State = Order.OrderState.Scheduled, ScanMode = Order.ScanMode.dostandard,
                ExecutionMode = Order.OrderExecutionMode.Manual, CreationTimeStamp = DateTime.Now });
            foreach (var state in new[] { Order.OrderState.Accepted, Order.OrderState.InProgress, Order.OrderState.Completed })
                orders.SetOrderState(order.Guid, state);
            OrderStateChangedEventData completed;
            do Assert.True(received.TryTake(out completed, TimeSpan.FromSeconds(60))); while (completed.NewState != Order.OrderState.Completed);
            Assert.Equal(order.Guid, completed.OrderGuid);
            bridge.StopAsync(default).Wait();
            GC.KeepAlive(subscriber);

            foreach (var model in new[] { "Evvovik.Api.AppServices.V5.Internal.ClientModule.NetworkDeviceModel", "Evvovik.Api.AppServices.V3.Internal.ClientModule.NetworkDeviceModel" })
            {
                var context = ExaminationViewsTests.Library.GetType(model).Methods.Single(method => method.Name == "DoCreateContext").Body.Instructions;
                var subscribe = context.Single(i => (i.Operand as MethodReference)?.Name == "Subscribe");
                var lambda = subscribe.Previous;
                while (lambda.OpCode != OpCodes.Ldftn) lambda = lambda.Previous;
                Assert.Equal(typeof(OrderStateChangedEvent).FullName, context.Select(i => i.Operand).OfType<GenericInstanceMethod>().Single(call => call.Name == "GetEvent").GenericArguments.Single().FullName);
                Assert.Contains(((MethodReference)lambda.Operand).Resolve().Body.Instructions, i => (i.Operand as MethodReference)?.Name == "OrderStateHandler");
            }
        }

        /// <summary>
        /// A device page's request to go to the media workspace or the device selection (raised for all on the V5 client
        /// module's static navigation events) is for the device whose acquisition context shows the page: a V5 network device
        /// model without a context (one that the manager unregistered, or another device) neither acts on it nor stays
        /// held by those events.
        /// </summary>
        [Fact]
        public void ANetworkDeviceWithoutAnAcquisitionContextTakesNoPartInANavigationRequest()
        {
            var library = typeof(Evvovik.Api.AppServices.V5.Device.DeviceRegistrationExtensions).Assembly;
            var asked = new List<string>();
            var orders = TiltHeadTests.StandIn<IOrderManager>(call => { asked.Add(call.MethodName); return null; });
            var device = Activator.CreateInstance(library.GetType("Evvovik.Api.AppServices.V5.Internal.ClientModule.NetworkDeviceModel", true),
                LoggerService.GetInstance(), null, null, orders, null, null, null, null, null, null, "sensor", null);
            var navigation = library.GetType("Evvovik.Api.AppServices.V5.Internal.ClientModule.Events.NavigationEvents", true);
            foreach (var name in new[] { "RequestNavigationToMediaWorkspaceHandler", "RequestNavigationToDeviceSelectionHandler" })
                ((EventHandler<Guid>)navigation.GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))?.Invoke(this, Guid.NewGuid());
            Assert.Empty(asked);
            GC.KeepAlive(device);
        }
    }
}

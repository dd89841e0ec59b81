using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Export;
using Evvovik.Presentation.Export.RasterImageExport;
using Evvovik.Presentation.Export.RasterImageExport.Contracts;
using Evvovik.Presentation.HomeScreen;
using ImpromptuInterface;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.Logging;
using Xunit;
using Calls = Fenterix.Tests.ProgramsTests.Calls;
using ExportResources = Evvovik.Export.Resources.Properties.Resources;

namespace Fenterix.Tests
{
    /// <summary>
    /// The view-model rules of the Evvovik screens that run without WPF: the home screen's reminder queue and order list, and
    /// the validation of the export folder.
    /// </summary>
    public class EvvovikPresentationTests
    {
        /// <summary>The notification client of the station: records what it is told to inform the others of.</summary>
        private sealed class RecordingNotificationClient : INotificationClient
        {
            public List<object> Informed { get; } = new List<object>();
            public Guid ClientGuid { get; } = Guid.NewGuid();
            public event Action CommunicationEstablished { add { } remove { } }
            public event Action CommunicationLost { add { } remove { } }
            public IDisposable RegisterFor<T>(Action<T> callback) => throw new NotSupportedException();
            public void Inform(object notification) => Informed.Add(notification);
        }

        /// <summary>The global reminder configuration: counts its saves.</summary>
        private sealed class ReminderConfigurationStore : IReminderConfigurationModel
        {
            public List<Reminder> ReminderList { get; } = new List<Reminder>();
            public int Saves { get; private set; }
            public void SaveConfiguration() => Saves++;
            public void AddNeededRemindersIfNecessary() { }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        }

        [Fact]
        public void ReminderQueue_ShowsTheEarliestDueDayFirst_AndDoneReschedulesByTheInterval()
        {
            var store = new ReminderConfigurationStore();
            var client = new RecordingNotificationClient();
            Reminder Due(string name, int days) => new Reminder { Name = name, ReminderDate = DateTime.Now.AddDays(days), IntervalInDays = 30, IsReminderTurnedOn = true };
            var reminders = new[] { Due("Backup", 5), Due("Calibration", -2), Due("Quality check", 0) };
            store.ReminderList.AddRange(reminders.Select(it => new Reminder { Name = it.Name }));

            // The home screen builds the queue this way and sorts it by the view models' own comparison.
            var queue = reminders.Select(it => new ReminderViewModel(new ReminderModel(it, store, null, null, null), LoggerService.GetInstance(), client)).ToList();
            queue.Sort();

            Assert.Equal(new[] { "Calibration", "Quality check", "Backup" }, queue.Select(it => it.Name));
            Assert.Equal(new[] { "Red", "White", "White" }, queue.Select(it => it.DateColor));

            var overdue = queue[0];
            overdue.Done = true;

            Assert.Equal(DateTime.Now.AddDays(30).Date, overdue.Model.Date.Date);
            Assert.Equal(DateTime.Now.Date, overdue.Model.LastExecutionDate.Value.Date);
            Assert.Equal("White", overdue.DateColor);
            Assert.Equal(overdue.Model.Date, store.ReminderList.Single(it => it.Name == "Calibration").ReminderDate);
            Assert.Equal(1, store.Saves);
            Assert.IsType<ReminderUpdatedNotification>(Assert.Single(client.Informed));
        }

        /// <summary>
        /// The home screen's waiting queue lists the orders again when one is created or deleted (its X button), not only
        /// when one changes its state: the order event bridge tells of those through OrderEvent, which the view model's
        /// constructor subscribes to with a handler that reads the open orders again.
        /// </summary>
        [Fact]
        public void TheWaitingQueueFollowsOrdersCreatedAndDeleted()
        {
            var library = ExaminationViewsTests.Library;
            bool GetsOrderEvent(Mono.Cecil.MethodReference m) => m.Name == "GetEvent" && m is Mono.Cecil.GenericInstanceMethod g
                && g.GenericArguments[0].FullName == "VelnoLin.Business.OrderManagement.Contracts.OrderEvent";
            Assert.NotEmpty(ClientContainerTests.Calls(library.GetType("VelnoLin.Business.OrderManagement.OrderEventBridge"), GetsOrderEvent));

            var screen = library.GetType("Evvovik.Presentation.HomeScreen.HomeScreenViewModel");
            // The handler is the method whose delegate is made between the event's lookup and the Subscribe call.
            var handler = screen.Methods.Single(m => m.IsConstructor).Body.Instructions.Single(i => i.Operand is Mono.Cecil.MethodReference m && GetsOrderEvent(m));
            while (handler.OpCode != Mono.Cecil.Cil.OpCodes.Ldftn)
                handler = handler.Next;
            Assert.Contains(((Mono.Cecil.MethodReference)handler.Operand).Resolve().Body.Instructions,
                i => i.Operand is Mono.Cecil.MethodReference m && m.Name == "RefreshOpenOrders");
        }

        /// <summary>Runs what is posted to it at once, as the UI thread would when the test waits for it.</summary>
        private sealed class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        [Fact]
        public void AClosedHomeScreen_NoLongerListsTheOrdersWhenOneChanges_NorHearsOfReminders()
        {
            var orders = new Calls();
            orders.Answers["GetOpenOrders"] = _ => new IOrderModel[0];
            var registration = new Calls();
            var notifications = new Calls();
            notifications.Answers["RegisterFor"] = _ => registration.ActLike<IDisposable>();
            var events = new FenterixEventAggregator();
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                var screen = new HomeScreenViewModel(LoggerService.GetInstance(), events, orders.ActLike<IOrderManager>(), null, null,
                    notifications.ActLike<INotificationClient>(), null, null, null, null, null, null);
                void Changed() => events.GetEvent<OrderStateChangedEvent>().Publish(
                    new OrderStateChangedEventData(Guid.NewGuid(), Guid.NewGuid(), null, OrderState.Scheduled, SelectiveEventTrigger.Manual));
                Changed();
                Assert.Contains(orders.Received, call => call.Name == "GetOpenOrders");

                screen.Dispose();
                orders.Received.Clear();
                Changed();
                Assert.Empty(orders.Received);
                Assert.Contains(registration.Received, call => call.Name == "Dispose");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void AnOrderRefreshTriggeredWhileTheRefreshRuns_RunsOnceMore()
        {
            var runs = new SemaphoreSlim(0);
            OrderRefreshThrottleHelper throttle = null;
            var count = 0;
            using (throttle = new OrderRefreshThrottleHelper(() => { if (++count == 1) throttle.Trigger(); runs.Release(); }, TimeSpan.Zero))
            {
                throttle.Trigger();
                Assert.True(runs.Wait(5000));
                Assert.True(runs.Wait(2000), "the trigger during the refresh was lost");
            }
        }

        /// <summary>The export of the raster images in progress: its folder and options, held in memory.</summary>
        private sealed class RasterImageExport : IRasterImageExportModel
        {
            private string _exportDirectory;
            public event PropertyChangedEventHandler PropertyChanged;
            public event Action ExportFinished { add { } remove { } }
            public CodecFileFormat ExportFormat => null;
            public bool Anonymize { get; set; }
            public string ExportDirectory
            {
                get => _exportDirectory;
                set { _exportDirectory = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportDirectory))); }
            }
            public string ExportDirectoyErrorResource() => throw new NotSupportedException();
            public void ShowExport() => throw new NotSupportedException();
            public void ConfirmExport(IList<IRasterImageExportItem> exportItems) => throw new NotSupportedException();
            public void CancelExport(bool navigateBack) => throw new NotSupportedException();
        }

        [Fact]
        public void ExportOptions_RefuseAMissingOrUnknownFolder_AndFollowTheFolderOfTheExport()
        {
            var export = new RasterImageExport();
            var viewModel = new RasterImageExportOptionsViewModel(export, new NotifyPropertyChangedListener());
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);

            Assert.Equal(ExportResources.ExportDirectoryNotSpecified, viewModel[nameof(viewModel.ExportDirectory)]);

            export.ExportDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.Contains(nameof(viewModel.ExportDirectory), changed);
            Assert.Equal(ExportResources.ExportDirectoryNotExists, viewModel[nameof(viewModel.ExportDirectory)]);
            Assert.Equal(string.Empty, viewModel[nameof(viewModel.Anonymize)]);
        }
    }
}

/*
 * Keeps the home screen's lists of open orders and active reminders, rebuilding them from the
 * order manager and the global reminder configuration. Assigning a new Model triggers both
 * rebuilds. Order events rebuild the order list on the UI thread, and reminder notifications
 * rebuild the reminder list through the application dispatcher. A five-second DispatcherTimer asks
 * each order view model to refresh its delta time. Explicit disposal stops the timer and removes
 * every subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Business.HomeScreen;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.HomeScreen.Resources;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Reminder;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Presentation.Common.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
	public class HomeScreenViewModel : ViewModelBase, IHomeScreenViewModel
	{
		private readonly ILoggerService _loggerService;
		private readonly IOrderManager _orderManager;
		private readonly IDeviceManager _deviceManager;
		private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
		private readonly IReminderConfigurationModel _reminderConfigurationModel;
		private readonly INotificationClient _notificationClient;
		private readonly IFenterixEventAggregator _eventAggregator;
		private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
		private readonly IDialogService _dialogService;
		private readonly IOrderProcessor _orderProcessor;
		private readonly CloseApplicationWorkflow _closeApplicationWorkflow;
		private readonly IConfirmMessageController _confirmMessageController;

		private IHomeScreen _model;
		private bool _isOrderListExpanded;
		private bool _disposed;
		private IOrderViewModel _selectedOrder;
		/// <summary>
		/// Set to null on explicit disposal.
		/// </summary>
		private DispatcherTimer _timer;
		private IFenterixSubscriptionToken _orderStateChangedToken;
		private IFenterixSubscriptionToken _orderToken;
		private IDisposable _reminderUpdatedRegistration;

		public HomeScreenViewModel(
			ILoggerService loggerService,
			IFenterixEventAggregator eventAggregator,
			IOrderManager orderManager,
			IDeviceManager deviceManager,
			IMediaDescriptorNameResolver mediaDescriptorNameResolver,
			INotificationClient notificationClient,
			IReminderConfigurationModel reminderConfigurationModel,
			IFenterixCategorizedConfiguration fenterixConfiguration,
			IDialogService dialogService,
			CloseApplicationWorkflow closeApplicationWorkflow,
			IConfirmMessageController confirmMessageController,
			IOrderProcessor orderProcessor)
		{
			_loggerService = loggerService;
			_orderManager = orderManager;
			_deviceManager = deviceManager;
			_mediaDescriptorNameResolver = mediaDescriptorNameResolver;
			_notificationClient = notificationClient;
			_eventAggregator = eventAggregator;
			_reminderConfigurationModel = reminderConfigurationModel;
			_fenterixConfiguration = fenterixConfiguration;
			_dialogService = dialogService;
			_closeApplicationWorkflow = closeApplicationWorkflow;
			_confirmMessageController = confirmMessageController;
			_orderProcessor = orderProcessor;

			// The order passed with the event is ignored; the whole open-order list is rebuilt.
			_orderStateChangedToken = _eventAggregator.GetEvent<OrderStateChangedEvent>().Subscribe(order =>
			{
				RefreshOpenOrders();
			}, FenterixThreadOption.UIThread, true);
			// An order created or deleted (its X button) is told by OrderEvent alone, and changes the list too.
			_orderToken = _eventAggregator.GetEvent<OrderEvent>().Subscribe(order => RefreshOpenOrders(), FenterixThreadOption.UIThread, true);

			// The returned registration is the only handle for ending this callback and is
			// disposed in Dispose.
			_reminderUpdatedRegistration = _notificationClient.RegisterFor<ReminderUpdatedNotification>(OnReminderUpdated);

			ReminderList = new ObservableCollection<IReminderViewModel>();
			OpenOrders = new ObservableCollection<IOrderViewModel>();
			// Assigned through the property so bindings get a change notification.
			IsOrderListExpanded = false;

			_timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
			_timer.Tick += RefreshOrderDeltaTime;
			_timer.Start();
		}

		private void OnReminderUpdated(ReminderUpdatedNotification obj)
		{
			// Invoke runs the refresh synchronously on the application's dispatcher thread, so the
			// bound ReminderList is changed only there.
			System.Windows.Application.Current.Dispatcher.Invoke(RefreshReminderList);
		}

		~HomeScreenViewModel()
		{
			// Passing false leaves the timer and subscriptions untouched; only the disposed flag
			// is set and the base class is called.
			Dispose(false);
		}

		/// <summary>
		/// Whether the list of OrderViewModels are collapsed or fully expanded and visible
		/// </summary>
		public bool IsOrderListExpanded
		{
			get => _isOrderListExpanded;
			set => CompareSetRaiseProperty(ref _isOrderListExpanded, value, () => IsOrderListExpanded);
		}

		/// <summary>
		/// The currently selected OrderViewModel. Selecting an order expands the order list.
		/// </summary>
		public IOrderViewModel SelectedOrder
		{
			get => _selectedOrder;
			set
			{
				// Runs before the comparison, so every assignment expands the list, even one that
				// repeats the current order or sets null.
				IsOrderListExpanded = true;
				CompareSetRaiseProperty(ref _selectedOrder, value, () => SelectedOrder);
			}
		}

		public ObservableCollection<IOrderViewModel> OpenOrders { get; private set; }
		public ObservableCollection<IReminderViewModel> ReminderList { get; private set; }

		public ICollectionView ReminderListView => CollectionViewSource.GetDefaultView(ReminderList);

		public IHomeScreen Model
		{
			get => _model;
			set
			{
				// A repeated assignment of the same instance does nothing. Any other value, null
				// included, triggers both refreshes, which read from the order manager and
				// configuration rather than from the model.
				if (ReferenceEquals(_model, value)) return;
				_model = value;
				RefreshOpenOrders();
				RefreshReminderList();
			}
		}

		public void SelectOrder(Guid guid)
		{
			// SingleOrDefault throws if two view models share the guid. If no match is found, the
			// list is rebuilt and searched once more. If that also fails, SelectedOrder becomes
			// null.
			var orderViewModel = OpenOrders.SingleOrDefault(it => it.OrderModel.Guid == guid);
			if (orderViewModel == null)
			{
				RefreshOpenOrders();
				orderViewModel = OpenOrders.SingleOrDefault(it => it.OrderModel.Guid == guid);
			}
			SelectedOrder = orderViewModel;
		}

		protected override void Dispose(bool isDisposing)
		{
			// Makes repeated calls, including a later finalizer call, do nothing.
			if (_disposed) return;
			_disposed = true;

			// Removing the handler as well as stopping keeps a stopped timer from reaching this
			// view model again.
			if (isDisposing && _timer != null)
			{
				_timer.Stop();
				_timer.Tick -= RefreshOrderDeltaTime;
				_timer = null;
			}

			// The subscriptions hold this view model strongly, so they are removed on explicit disposal.
			if (isDisposing)
			{
				_eventAggregator.GetEvent<OrderStateChangedEvent>().Unsubscribe(_orderStateChangedToken);
				_eventAggregator.GetEvent<OrderEvent>().Unsubscribe(_orderToken);
				_reminderUpdatedRegistration.Dispose();
			}

			base.Dispose(isDisposing);
		}

		private void RefreshOrderDeltaTime(object sender, EventArgs eventArgs)
		{
			// Stopping during the loop keeps ticks from piling up. Restarting resets the interval,
			// so the next tick comes five seconds after the loop ends.
			_timer.Stop();
			foreach (var orderViewModel in OpenOrders)
			{
				orderViewModel.RefreshDeltaTime();
			}
			_timer.Start();
		}

		private void RefreshOpenOrders()
		{
			// The query is lazy: view models are built while AddRange enumerates, after Clear.
			// Each refresh creates new OrderViewModel instances, so a previously selected order is
			// no longer an element of OpenOrders.
			var orders = _orderManager
				.GetOrdersForFrontend(false, false, null)
				.Select(BuildOrderViewModel);

			OpenOrders.Clear();
			OpenOrders.AddRange(orders);
		}

		private OrderViewModel BuildOrderViewModel(IOrderModel orderModel)
		{
			return new OrderViewModel(orderModel, _deviceManager, _orderManager, _mediaDescriptorNameResolver, _eventAggregator, _confirmMessageController, _orderProcessor);
		}

		private void RefreshReminderList()
		{
			// Only reminders with IsReminderTurnedOn are kept. The first ToList builds all
			// ReminderModel objects before any ReminderViewModel is created.
			List<ReminderViewModel> reminders =
				_fenterixConfiguration.LoadGlobalConfigurationFor<ReminderConfiguration>()
					.ReminderCollection
					.Where(it => it.IsReminderTurnedOn)
					.Select(it => new ReminderModel(it, _reminderConfigurationModel, _dialogService, _closeApplicationWorkflow, _eventAggregator))
					.ToList()
					.Select(it => new ReminderViewModel(it, _loggerService, _notificationClient))
					.ToList();

			// Sort uses the default comparer, so it depends on ReminderViewModel's own ordering.
			reminders.Sort();

			ReminderList.Clear();
			ReminderList.AddRange(reminders);
			// Makes the default view reapply its sorting and filtering to the replaced items.
			ReminderListView.Refresh();
		}
	}
}

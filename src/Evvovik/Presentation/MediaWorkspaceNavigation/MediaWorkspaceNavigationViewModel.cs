/*
 * Keeps an observable list of item view models for the current media session's open workspaces in
 * the "Evvovik" category. The list is rebuilt on the UI dispatcher whenever the current session
 * changes or that session's OpenMediaWorkspaces property changes. Selection works in both
 * directions: picking an item makes its workspace current and runs the show-workspace workflow,
 * while a current-workspace event from the aggregator moves the selection without showing the
 * workspace again, because a shared flag is set around that update. Closing is gated by
 * CanCloseItem, which also writes each item's close state and tooltip. Title's count is re-raised
 * after rebuilds, closes, saves and persistence notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Business.MediaWorkspaceNavigation.Contracts;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;
namespace Evvovik.Presentation.MediaWorkspaceNavigation

{

	/// <summary>
	/// View model for the workspace navigation panel, listing the open workspaces of the current
	/// media session whose LogicalCategoryName is "Evvovik" and counting them in Title.
	/// </summary>
	public class MediaWorkspaceNavigationViewModel : ViewModelBase, IMediaWorkspaceNavigationViewModel
	{
 
		#region Fields

		private readonly IFenterixEventAggregator _eventAggregator;

		private readonly IMediaSessionManager _mediaSessionManager;

		/// <summary>
		/// Backing collection exposed through Items; it is only cleared and refilled, never
		/// replaced, so bindings to Items keep seeing the same instance.
		/// </summary>
		private readonly ObservableCollection<IMediaWorkspaceNavigationItemViewModel> _items;

		private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

		private readonly IUIDispatcherContext _dispatcherContext;

		private readonly IMediaWorkspaceNavigationRegistrar _mediaWorkspaceNavigationRestistrar;

		private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

		private readonly ICommand _saveSessionCommand;


		private bool _isOpen;

		private IMediaWorkspaceNavigationItemViewModel _selectedItem;

		/// <summary>
		/// Session whose OpenMediaWorkspaces is being watched, kept so the listener can be detached
		/// from it when another session becomes current.
		/// </summary>
		private IMediaSessionModel _currentSessionModel;

		private ICommand _closeCommand;

		/// <summary>
		/// Set only while ObserveCurrentWorkspaceChanged assigns SelectedItem, so the setter's
		/// callback skips ViewCurrentItem for selections that come from the session itself.
		/// </summary>
		private bool _doNotShowWorkspaceOnChangeHack;

		private IMediaWorkspaceNavigationModel _model;

		private INotificationClient _notificationClient;

		/// <summary>
		/// Persistence-notification subscription, released in Dispose.
		/// </summary>
		private IDisposable _sessionSavedCallBackHandle;
		#endregion


		#region Constructors

		public MediaWorkspaceNavigationViewModel

			(IFenterixEventAggregator eventAggregator, IMediaSessionManager mediaSessionManager, INotifyPropertyChangedListener notifyPropertyChangedListener, IUIDispatcherContext dispatcherContext, IMediaWorkspaceNavigationRegistrar navigationRegistrar, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow, INotificationClient notificationClient)
		{
			_notificationClient = notificationClient;
			_dispatcherContext = dispatcherContext;
			_notifyPropertyChangedListener = notifyPropertyChangedListener;
			_mediaSessionManager = mediaSessionManager;
			_eventAggregator = eventAggregator;
			_mediaWorkspaceNavigationRestistrar = navigationRegistrar;
			_showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
			_sessionSavedCallBackHandle = _notificationClient.RegisterFor<MediaSessionsPersistenceChangedNotification>(HandlePersistanceChanged);
			// Items and _items refer to the same collection; callers see it only as IEnumerable.
			Items = _items = new ObservableCollection<IMediaWorkspaceNavigationItemViewModel>(GetCurrentMediaWorkspaceNavigationItemViewModel());
			_eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Subscribe(ObserveCurrentMediaSession, FenterixThreadOption.PublisherThread);
			_eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaWorkspaceChangedEvent>().Subscribe(ObserveCurrentWorkspaceChanged, FenterixThreadOption.PublisherThread);

			_saveSessionCommand = new FenterixUICommand(OnSessionSave);

			// Runs the same path as a session-change event for the session already current; this
			// clears the list filled above, fills it again, and attaches the OpenMediaWorkspaces
			// listener.
			ObserveCurrentMediaSession(_mediaSessionManager.CurrentMediaSession);
		}

		#endregion


		#region Properties

		/// <summary>
		/// Moves the CurrentSessionSaved handler from the old model to the new one, so only the
		/// assigned model refreshes Title; assigning null just detaches.
		/// </summary>
		public IMediaWorkspaceNavigationModel Model
		{
			get { return _model; }
			set
			{
				if (_model != null)
				{
					_model.CurrentSessionSaved -= ModelOnCurrentSessionSaved;
				}

				_model = value;

				if (_model != null)
				{
					_model.CurrentSessionSaved += ModelOnCurrentSessionSaved;
				}
			}
		}

		public bool IsOpen
		{
			get { return _isOpen; }
			set { CompareSetRaiseProperty(ref _isOpen, value, () => IsOpen); }
		}

		public IEnumerable<IMediaWorkspaceNavigationItemViewModel> Items { get; private set; }

		public IMediaWorkspaceNavigationItemViewModel SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				// The callback shows the newly selected workspace unless the flag marks this
				// selection as coming from a current-workspace event.
				CompareSetRaiseProperty(ref _selectedItem, value, () =>
					{
						if (!_doNotShowWorkspaceOnChangeHack)
						{
							ViewCurrentItem(value);
						}
					},
					() => SelectedItem);
			}
		}

		public ICommand CloseItemCommand
		{
			// Created on first access and cached; every CanExecute query also updates the queried
			// item's close state through CanCloseItem.
			get { return _closeCommand ?? (_closeCommand = new FenterixUICommand<IMediaWorkspaceNavigationItemViewModel>(CloseItem, CanCloseItem)); }
		}

		public string Title
		{
			get
			{
				// With three items the result is the caption followed by " (3)"; with none it is
				// the bare caption.
				var caption = Resources.Label_SessionWorkspaces;
				var sessionCount = _items.Count.ToString(CultureInfo.InvariantCulture);

				return _items.Count == 0
						   ? caption
						   : string.Format(caption + " ({0})", sessionCount, CultureInfo.CurrentCulture);
			}
		}

		public ICommand SaveSessionCommand
		{
			get { return _saveSessionCommand; }
		}

		#endregion


		/// <summary>
		/// Releases the persistence subscription, the session-change subscription and the listener
		/// on the session current at this moment, then empties the list.
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			base.Dispose(isDisposing);

			if (isDisposing)
			{
				_sessionSavedCallBackHandle.Dispose();
				_sessionSavedCallBackHandle = null;
				_eventAggregator.GetEvent<MediaDisplayEvents.CurrentMediaSessionChangedEvent>().Unsubscribe(ObserveCurrentMediaSession);
				_notifyPropertyChangedListener.Detach(_mediaSessionManager.CurrentMediaSession);
				_items.Clear();
			}
		}


		private void ModelOnCurrentSessionSaved()
		{
			RaisePropertyChanged(() => Title);
		}


		/// <summary>
		/// Model must be assigned before this command runs, since it is dereferenced directly.
		/// </summary>
		private void OnSessionSave(object o)
		{
			Model.TrySaveCurrentSession(false);
		}

		/// <summary>
		/// Uses the registrar's icon key for the workspace's LogicalTypeName when one is registered
		/// and non-empty, otherwise the default pack URI; either string must parse as a Uri.
		/// </summary>
		private IMediaWorkspaceNavigationItemViewModel CreateMediaWorkspaceNavigationItemViewModel(IMediaWorkspaceModel mediaWorkspaceModel)
		{
			var iconUri = "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconLightdesk.png";
			var descriptions = _mediaWorkspaceNavigationRestistrar.GetUiDescriptionSet(mediaWorkspaceModel.LogicalTypeName);
			if (descriptions != null && descriptions.IconResourceKey.IsNotNullOrEmpty())
				iconUri = descriptions.IconResourceKey;

			return new MediaWorkspaceNavigationItemViewModel(mediaWorkspaceModel, new Uri(iconUri));
		}

		private void ObserveCurrentMediaSession(FenterixValueChangedEventArgs<IMediaSessionModel> args)
		{
			ObserveCurrentMediaSession(args.NewValue);
		}

		/// <summary>
		/// Marshals onto the UI dispatcher, swaps the watched session and rebuilds the list; a null
		/// session leaves the list empty.
		/// </summary>
		private void ObserveCurrentMediaSession(IMediaSessionModel newValue)
		{
			_dispatcherContext.Invoke(() =>
				{
					if (_currentSessionModel != null)
					{
						_notifyPropertyChangedListener.Detach(_currentSessionModel);
					}

					// The list is emptied here and refilled with the new session's workspaces (a restored
					// session comes with its own), then whenever its OpenMediaWorkspaces change.
					_items.Clear();

					_currentSessionModel = newValue;

					if (_currentSessionModel != null)
					{
						_notifyPropertyChangedListener.Attach(_currentSessionModel, m => m.OpenMediaWorkspaces, UpdateItems);
					}

					UpdateItems();
				});
		}

		/// <summary>
		/// A null new workspace leaves the selection unchanged; the flag is reset afterwards either
		/// way.
		/// </summary>
		private void ObserveCurrentWorkspaceChanged(FenterixValueChangedEventArgs<IMediaWorkspaceModel> args)
		{
			_doNotShowWorkspaceOnChangeHack = true;

			args.NewValue.InvokeOnInstanceIfNotNull(i =>
				{
					_dispatcherContext.Invoke(() =>
						{
							// If the workspace has no matching item, for example one from another
							// category, SelectedItem becomes null.
							SelectedItem = Items.FirstOrDefault(m => m.Model == i);
						});
				});

			_doNotShowWorkspaceOnChangeHack = false;
		}

		/// <summary>
		/// Rebuilds from scratch on the dispatcher, creating new item view models each time, then
		/// raises Title because the count may have changed.
		/// </summary>
		private void UpdateItems()
		{
			_dispatcherContext.Invoke(() =>
			{
				_items.Clear();
				_items.AddRangeUnique(GetCurrentMediaWorkspaceNavigationItemViewModel());
				RaisePropertyChanged(() => Title);
			});
		}

		/// <summary>
		/// Yields an empty sequence when there is no current session; the result is lazy, so the
		/// filter and item creation run each time it is enumerated.
		/// </summary>
		private IEnumerable<IMediaWorkspaceNavigationItemViewModel> GetCurrentMediaWorkspaceNavigationItemViewModel()
		{
			return _mediaSessionManager.CurrentMediaSession
				.InvokeOnInstanceIfNotNull(i => i.OpenMediaWorkspaces
					.Where(it => it.LogicalCategoryName == "Evvovik")
						.Select(CreateMediaWorkspaceNavigationItemViewModel)) ?? Enumerable.Empty<IMediaWorkspaceNavigationItemViewModel>();
		}

		/// <summary>
		/// Besides returning the answer, writes IsCloseEnabled and CloseWorkspaceDisabledToolTip on
		/// a non-null item, so the item's UI state follows each CanExecute query.
		/// </summary>
		private bool CanCloseItem(IMediaWorkspaceNavigationItemViewModel item)
		{
			var result = false;
			var toolTip = string.Empty;

			if (item != null && _mediaSessionManager.CurrentMediaSession != null)
			{
				// At least two "Evvovik" workspaces must be open, so the last one can never be
				// closed from here.
				if (_mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.Count(it => it.LogicalCategoryName == "Evvovik") > 1
					&& Items.Contains(item))
				{
					var queryObjections = item.Model.CanCloseQuery();
					QueryObjection[] querryObjectionList = queryObjections as QueryObjection[] ?? queryObjections.ToArray();
					if (!querryObjectionList.IsObjected())
					{
						result = true;
						item.CloseWorkspaceDisabledToolTip = null;
					}
					else
					{
						// Joins the objection descriptions, each followed by a space: "A" and "B"
						// give "A B ".
						toolTip = querryObjectionList.Select(r => r.Description).Aggregate(string.Empty,
							(accum, locText) => accum + locText + " ");
					}
				}
			}

            if (item != null)
            {
                item.IsCloseEnabled = result;
                item.CloseWorkspaceDisabledToolTip = toolTip;
            }

			return result;
		}

		/// <summary>
		/// Removes the workspace from the session and the item from the list, then selects a
		/// neighbour through the setter, so that workspace is shown.
		/// </summary>
		private void CloseItem(IMediaWorkspaceNavigationItemViewModel item)
		{
			int prevIndex = GetPreviousIndexOfMediaWorkspaceNavigationItem(item);

			_mediaSessionManager.CurrentMediaSession.InvokeOnInstanceIfNotNull(i => i.Remove(item.Model));
			_items.Remove(item);

			// For [a,b,c,d], closing c gives prevIndex 1 and selects b; closing a gives 0 and
			// selects b, which is now first.
			SelectedItem = _items.Any() ? _items.ElementAt(prevIndex) : null;
			
			RaisePropertyChanged(() => Title);
		}

		/// <summary>
		/// Index before the item, clamped to 0; an item not in the list gives IndexOf -1, then -2,
		/// so 0.
		/// </summary>
		private int GetPreviousIndexOfMediaWorkspaceNavigationItem(IMediaWorkspaceNavigationItemViewModel item)
		{
			var preIndex = _items.IndexOf(item) - 1;
			if (preIndex >= 0)
			{
				return preIndex;
			}
			return 0;
		}

		/// <summary>
		/// True only when a session exists, the item is non-null, and its workspace is among the
		/// session's open workspaces.
		/// </summary>
		private bool CanViewCurrentItem(IReadOnlyViewModel<IMediaWorkspaceModel> item)
		{
			return _mediaSessionManager.CurrentMediaSession != null && item != null
				   && _mediaSessionManager.InvokeOnInstanceIfNotNull(i => i.CurrentMediaSession.OpenMediaWorkspaces.Contains(item.Model));
		}

		/// <summary>
		/// Path taken by user selection: makes the item's workspace current in the session, then
		/// runs the show workflow.
		/// </summary>
		private void ViewCurrentItem(IReadOnlyViewModel<IMediaWorkspaceModel> item)
		{
            if (!CanViewCurrentItem(item))
                return;

			_mediaSessionManager.CurrentMediaSession
				.InvokeOnInstanceIfNotNull(i => i.CurrentMediaWorkspace = item.Model);

		    _showCurrentWorkspaceWorkflow.TryExecute();
		}

        /// <summary>
        /// Refreshes Title on any persistence change; the notification's content is not read.
        /// </summary>
        private void HandlePersistanceChanged(MediaSessionsPersistenceChangedNotification notification)
        {
            RaisePropertyChanged("Title");
        }
	}
}

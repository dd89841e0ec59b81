/*
 * Loads the visible window of a virtualized patient list into a sliding cache, and builds
 * navigation requests from the list's current state. LoadCacheAsync works out a row range from the
 * viewport offset and size. It skips the load when the list is hidden, a load is already
 * configuring, or the range is already selected. Otherwise it runs the patient query through a
 * debounced operation, and IsConfiguring blocks overlapping loads. The navigation helper snapshots
 * selection, filter, doctor, deleted flag and sort into a description passed to an optional
 * handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools.Data;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
	/// <summary>
	/// Implements the ViewModel of the control to select a patient.
	/// </summary>
	public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
	{
		#region private members

		#region user filter

		/// <summary>
		/// True only when no model in newList has the Guid of any model in oldList; an empty list
		/// on either side gives true.
		/// </summary>
		private static bool AllName(
			IUserModel[] newList, IUserModel[] oldList) =>
				newList.All(
					newModel => oldList.All(
						oldModel => newModel.Guid != oldModel.Guid));

		/// <summary>
		/// Same disjointness test with the loops swapped, so it gives the same result as AllName.
		/// </summary>
		private static bool AllLogin(
			IUserModel[] newList, IUserModel[] oldList) =>
				oldList.All(
					oldModel => newList.All(
						newModel => newModel.Guid != oldModel.Guid));

		#endregion // user filter

		#region cache

		private async Task LoadCacheAsync(CancellationToken cancellationToken)
		{
			if (_viewportSize <= 0 ||
			    IsHidden)
			{
				return;
			}

			if (IsConfiguring)
			{
				return;
			}

			_scrollOperation.Cancel();

			var from = _viewportOffset;
			// Loads at least 64 rows even for a small viewport.
			var count = Math.Max(_viewportSize, 64);

			// int.MinValue marks the bottom: with 1000 rows and count 64, from becomes 936 and to
			// becomes 999.
			if (from == int.MinValue)
			{
				// bottom of collection
				from = _virtualizedCollection.Cache.TotalAvailableCount - count;
			}

			var to = from + count - 1;

			var cache = (SlidingCache<IPatientModel>)_virtualizedCollection.Cache;
			// Skips a reload when the cache already holds exactly this range.
			if (from == cache.SelectedFrom &&
			    to == cache.SelectedTo)
			{
				return;
			}

			try
			{
				// && binds tighter than ||, so the wait is 500 ms when the range is uncached and
				// the last run was under 500 ms ago, or when a run is still in progress.
				bool isDebounce =
					!VirtualizedCollection.IsCached(from, count) &&
					_prepareForViewOperation.Elapsed.TotalMilliseconds < 500 ||
					_prepareForViewOperation.IsExecuting;

				await _prepareForViewOperation.ExecuteAsync(
					async token =>
					{
						if (IsConfiguring)
						{
							return;
						}

						IsConfiguring = true;
						try
						{
							if (!token.IsCancellationRequested)
							{
								// The selection call returns a task that yields another task, so
								// both are awaited.
								await (await VirtualizedCollection
										.SelectPatientsAsync(
											from, from + count - 1, SortColumn, SortDirection,
											AttendingDoctor, SearchText, DeletedFlag, token)
										.ConfigureAwait(false))
									.ConfigureAwait(false);
							}
							IsConfiguring = false;
						}
						catch (Exception)
						{
							// Clears the flag before rethrowing so a failed load doesn't block
							// every later load.
							IsConfiguring = false;
							throw;
						}
					}, 
					isDebounce ? 500 : 0, cancellationToken).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{
				// Intentionally ignore scroll cancellations
			}
		}

		#endregion // cache

		#endregion // private members

		#region IP2PatientListViewModelBridge

		private async Task<NavigationBehaviourDescription> GetNavigationBehaviourFromNavigationBehaviourUpdate(
			NavigationBehaviourRequestReason reason, ScrollBehaviour desiredScrollBehaviour,
			CancellationToken cancellationToken)
		{
			var desiredNavigationBehaviour = new NavigationBehaviourDescription(reason)
			{
				Selection = SelectedPatient,
				ScrollBehaviour = desiredScrollBehaviour,
				Filter = SearchText,
				AttendingDoctor = AttendingDoctor,
				DeletedFlag = DeletedFlag,
				SortColumn = SortColumn,
				SortDirection = SortDirection
			};

			// Copying the delegate to a local keeps the null check and the call on the same
			// handler.
			var requestNavigationBehaviourAsync = RequestNavigationBehaviourAsync;
			if (requestNavigationBehaviourAsync != null)
			{	
				await requestNavigationBehaviourAsync(desiredNavigationBehaviour, cancellationToken)
					.ConfigureAwait(false);
			}

			// Returns the same description instance that was passed to the handler.
			return desiredNavigationBehaviour;
		}

		#endregion
	}
}

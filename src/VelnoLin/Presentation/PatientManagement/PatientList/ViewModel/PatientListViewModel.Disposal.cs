using System;
using System.ComponentModel;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
	/// <summary>
	/// Viewmodel implementation for the patient list view.
	/// </summary>
	public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
	{
		#region Public Methods

		/// <summary>
		/// Cancels the running operations and releases the resources used by the view model.
		/// </summary>
		public async void Dispose()
		{
			// Setting the handle before disposing it releases any thread still waiting for
			// initialization, so it does not block forever once the handle is gone.
			lock (this._initializeCompleteWaitHandle)
			{
				this._initializeCompleteWaitHandle.Set();
				this._initializeCompleteWaitHandle.Dispose();
			}

			this._eventSubscriptions.Dispose();

			try
			{
				// Awaiting each operation's cancellation before any Dispose below ensures no
				// background work still uses the provider, collection or subscriptions while they
				// are released.
				await this._prepareForViewOperation.CancelAndWaitAsync().ConfigureAwait(false);
				await this._selectionChangeOperation.CancelAndWaitAsync().ConfigureAwait(false);
				await this._updateSliderDataOperation.CancelAndWaitAsync().ConfigureAwait(false);
				await this._updateSelectedPatientOperation.CancelAndWaitAsync().ConfigureAwait(false);
				await this._scrollOperation.CancelAndWaitAsync().ConfigureAwait(false);

				this._prepareForViewOperation.Dispose();
				this._selectionChangeOperation.Dispose();
				this._updateSliderDataOperation.Dispose();
				this._updateSelectedPatientOperation.Dispose();
				this._scrollOperation?.Dispose();

				// Unsubscribing before disposing the provider stops its events from reaching a
				// view model that is being torn down.
				this.Unsubscribe(this._dataProvider);
				this._virtualizedCollection?.Dispose();
				((IDisposable)this._dataProvider).Dispose();
				this._wdc.RemoveAll();
			}
			catch
			{
				// Errors during cleanup are ignored.
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Handle the virtualized collection refreshed event.
		/// Used for handling updated records from a loading operation.
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private async void OnVirtualizedCollectionRefreshed(object sender, EventArgs e)
		{
			// Passing false to ConfigureAwait lets the continuation run off the captured context,
			// so it does not wait on the dispatcher.
			await this.UpdateAttendingDoctorsAsync(true).ConfigureAwait(continueOnCapturedContext: false);
		}

		#endregion
	}
}

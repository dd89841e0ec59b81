namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
	
	partial class PatientListViewModel
	{
		/// <summary>
		/// Requests a specific focus behaviour from the attached focus handler, if any.
		/// A canceled request is ignored.
		/// </summary>
		/// <param name="focusBehaviour">The desired focus behaviour to apply.</param>
		/// <param name="cancellationToken">The cancellation token to be checked whether the task is canceled.</param>
		private async void RequestFocus(FocusBehaviour focusBehaviour, CancellationToken cancellationToken)
		{
			// In this async void method only cancellation is swallowed; any other exception
			// escapes to the caller's synchronization context.
			try
			{
				// The handler is read once into a local so it cannot become null between the check
				// and the call.
				ApplyFocusAsyncDelegate applyFocusAsync = this.ApplyFocusAsync;
				if (applyFocusAsync != null)
				{
					await applyFocusAsync(focusBehaviour, cancellationToken).ConfigureAwait(false);
				}
			}
			catch (OperationCanceledException)
			{
			}
		}
	}
}

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel
{
	using System;
	using System.ComponentModel;
	using System.Threading;
	using System.Threading.Tasks;
	using VelnoLin.Presentation.Commands;
	using VelnoLin.Presentation.PatientManagement.Contracts;
	using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
	using VelnoLin.Resources;
	using VelnoLin.Tools;
	using VelnoLin.Tools.Data;

	public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Apply the desired scroll behaviour.
		/// </summary>
		/// <param name="cancellationToken">The cancellation token to be checked whether the task is canceled.</param>
		private async Task ApplyScrollBehaviourAsync(CancellationToken cancellationToken)
		{
			switch (this.navigationInfo.ScrollBehaviour)
			{
				case ScrollBehaviour.BringSelectedPatientIntoView:
					int top = await this.GetViewportOffsetToBringIntoViewAsync(this.SelectedPatient, cancellationToken).ConfigureAwait(false);
					// A negative result means no offset was found for the selected patient. The
					// current offset is then kept but clamped to [0, count - size], e.g. count
					// 100, size 20, offset 90 gives 80; a count below the size gives 0.
					if (top < 0)
					{
						int totalCount = await this.DataProvider.GetCountAsync(cancellationToken).ConfigureAwait(false);
						this._viewportOffset = Math.Max(0, Math.Min(this._viewportOffset, totalCount - this._viewportSize));
					}
					else
					{
						this._viewportOffset = top;
					}
					break;

				case ScrollBehaviour.BottomLast:
					int bottom = await this.DataProvider.GetCountAsync(cancellationToken).ConfigureAwait(false);
					// The last full page counts back from the total, e.g. count 100,
					// size 20 gives 80; a count below the size gives 0.
					this._viewportOffset = Math.Max(0, bottom - this._viewportSize);
					break;

				case ScrollBehaviour.TopFirst:
					this._viewportOffset = 0;
					break;
			}
		}
	}
}

/*
 * Handles row focus and sorting for the patient list: SelectPatient scrolls to and focuses the
 * view model's selected patient, or, when forced, the row at the stored viewport offset; SortBy
 * switches the sort column or flips its direction.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;

namespace VelnoLin.Presentation.PatientManagement.PatientList.View
{
	/// <summary>
	/// Interaction logic for PatientList.xaml
	/// </summary>
	public partial class PatientList : UserControl
	{

		/// <summary>
		/// Returns true only when a row container is found and accepts focus.
		/// </summary>
		private async Task<bool> SelectPatient(bool forceSelection)
		{
			var patient = this.ViewModel.SelectedPatient;
			if (patient is not null)
			{
				var index = await this.ViewModel.DataProvider.GetIndexOfItemAsync(patient, CancellationToken.None);
				// An index of -1 means the data provider does not hold the patient, so nothing is
				// scrolled.
				if (index == -1)
					return false;
				// Layout is updated around ScrollIntoView so the row's container exists before
				// ContainerFromIndex looks it up.
				this.lvwListView.UpdateLayout();
				this.lvwListView.ScrollIntoView(this.lvwListView.Items[index]);
				this.lvwListView.UpdateLayout();
				var item = (ListViewItem)this.lvwListView.ItemContainerGenerator.ContainerFromIndex(index);
				if (item is null)
					return false;
				return item.Focus();
			}
			if (!forceSelection)
				return false;
			this.lvwListView.UpdateLayout();
			var offset = this.ViewModel.ViewportOffset;
			if (offset >= 0 && offset < this.lvwListView.Items.Count)
				this.lvwListView.ScrollIntoView(this.lvwListView.Items[offset]);
			var container = (ListViewItem)this.lvwListView.ItemContainerGenerator.ContainerFromIndex(offset);
			if (container is null)
				return false;
			container.IsSelected = true;
			return container.Focus();
		}

		public void SortBy(string columnId)
		{
			// Choosing the current column again flips the direction, e.g. Ascending becomes
			// Descending.
			if (this.ViewModel.SortColumn == columnId)
			{
				this.ViewModel.SortDirection = this.ViewModel.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
			}
			else
			{
				// The direction is set inside the ConfigureBlock scope, before the column changes,
				// so a new column starts descending for "LatestMediaDate" and ascending otherwise.
				using (this.ViewModel.ConfigureBlock())
				{
					if (columnId == "LatestMediaDate")
						this.ViewModel.SortDirection = ListSortDirection.Descending;
					else
						this.ViewModel.SortDirection = ListSortDirection.Ascending;
				}
				this.ViewModel.SortColumn = columnId;
			}
		}
	}

}

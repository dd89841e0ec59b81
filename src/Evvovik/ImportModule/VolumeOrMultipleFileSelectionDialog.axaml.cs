/*
 * Code-behind for the volume or multiple files choice dialog. It only initialises the view and
 * binds the given view model.
 */
using System.Windows.Controls;

namespace Evvovik.ImportModule
{
   /// <summary>
   /// Interaction logic for VolumeOrMultipleFileSelectionDialog.xaml
   /// </summary>
   public partial class VolumeOrMultipleFileSelectionDialog : UserControl
   {
      public VolumeOrMultipleFileSelectionDialog(VolumeOrMultipleFileSelectionViewModel viewModel)
      {
         InitializeComponent();
         DataContext = viewModel;
      }
   }
}

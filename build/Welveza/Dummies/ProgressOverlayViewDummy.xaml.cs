/*
 * Code-behind for a user control offered as the progress overlay view; beyond its constructor it
 * adds no behavior.
 */
using System.Windows.Controls;
using VelnoLin.Shell.Contracts.UserInput;

namespace WELVEZA.Dummies
{
    public partial class ProgressOverlayViewDummy : UserControl, IProgressOverlayView
    {
        public ProgressOverlayViewDummy()
        {
            InitializeComponent();
        }
        
    }
}

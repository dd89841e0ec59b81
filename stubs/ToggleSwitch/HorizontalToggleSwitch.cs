// A stand-in for the ToggleSwitch WPF control library, written from its one caller in this tree, which only creates a
// HorizontalToggleSwitch so that the library is loaded. The switch is a WPF ToggleButton: it toggles for real, with
// the look of a toggle button, not the sliding switch of the original.
namespace ToggleSwitch
{
    using System.Windows.Controls.Primitives;

    public class HorizontalToggleSwitch : ToggleButton
    {
    }
}

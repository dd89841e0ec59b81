/*
 * Describes a keyboard shortcut as a WPF key plus modifier keys.
 */
using System.Windows.Input;

namespace VelnoLin.Tools.Commands.Contracts
{
    public interface IFenterixCommandShortcut
    {
        ModifierKeys ModifierKeys { get; }

        Key Key { get; }
    }
}

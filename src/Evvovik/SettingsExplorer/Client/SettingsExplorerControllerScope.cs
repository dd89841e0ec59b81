/*
 * Holds what one open settings explorer needs for teardown: the view, its registered F1 help
 * command and the handle from locking user input, all set once in the constructor.
 */
namespace Evvovik.SettingsExplorer.Client
{
    using System;
    using VelnoLin.Tools.Commands.Contracts;

    internal class SettingsExplorerControllerScope
    {
        public SettingsExplorerControllerScope(SettingsExplorerView view, IFenterixCommand helpF1Command, IDisposable closeHandle)
        {
            View = view;
            HelpF1Command = helpF1Command;
            CloseHandle = closeHandle;
        }

        public SettingsExplorerView View { get; private set; }
        public IFenterixCommand HelpF1Command { get; private set; }
        public IDisposable CloseHandle { get; private set; }
    }
}

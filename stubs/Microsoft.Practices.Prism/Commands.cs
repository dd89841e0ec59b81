// Stand-in for Prism 4's CompositeCommand (Microsoft.Practices.Prism.Commands): a command that stands for the commands
// registered with it. Only its construction is called by the code, and nothing registers a command with it, so it
// can never execute; RegisterCommand and the activity monitoring of the real one are not here.
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class CompositeCommand : ICommand
    {
        public CompositeCommand(bool monitorCommandActivity)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => false;

        public void Execute(object parameter)
        {
        }
    }
}

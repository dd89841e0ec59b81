/*
 * Provides application-wide undo and redo composite commands. Each is created on first access and
 * then shared by every caller.
 */
using Microsoft.Practices.Prism.Commands;

namespace VelnoLin.Presentation.Shell.Contracts
{
    public static class GlobalCommands
    {
        private static CompositeCommand _undoCommand;
        private static CompositeCommand _redoCommand;
        public static CompositeCommand UndoCommand
        {
            // The true argument turns on activity monitoring, so inactive IActiveAware child
            // commands are left out.
            get { return _undoCommand ?? (_undoCommand = new CompositeCommand(true)); }
        }

        public static CompositeCommand RedoCommand
        {
            get { return _redoCommand ?? (_redoCommand = new CompositeCommand(true)); }
        }

    }
}

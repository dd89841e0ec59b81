/*
 * Pairs a command with the data it acts on, as plain settable properties without validation, so
 * either can be null until assigned.
 */
using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Tools.Commands
{
    /// <inheritdoc />
    public class FenterixCommandContext : IFenterixCommandContext
    {
        private IFenterixCommand _command;
        private object _dataContext;

        /// <inheritdoc />
        public IFenterixCommand Command
        {
            get => _command; set { _command = value; }
        }

        /// <inheritdoc />
        public object DataContext
        {
            get => _dataContext; set { _dataContext = value; }
        }
    }
}

/*
 * Declares a WPF command contract that adds an executed event, display data (key, title, tooltip,
 * image brush and URI), a context category, keyboard shortcuts, help and grouping and ordering
 * hints. It also declares a context that pairs a command with an arbitrary data object.
 * RaiseCanExecuteChangedEvent gives callers a way to ask the command to raise its CanExecute
 * change notification.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;

namespace VelnoLin.Tools.Commands.Contracts
{
    public interface IFenterixCommand : ICommand
    {
        event EventHandler<FenterixValueEventArgs<IFenterixCommandContext>> ExecutedEvent;

        String Key { get; set; }

        Brush ImageBrush { get; set; }

        Uri ImageUri { get; set; }

        String Title { get; set; }

        String Tooltip { get; set; }

        ContextCategory Category { get; set; }

        IFenterixCommandShortcut[] Shortcuts { get; set; }

        ICommandHelp Help { get; set; }

        String GroupId { get; set; }

        String OrderHint { get; set; }

        void RaiseCanExecuteChangedEvent();
    }

    public interface IFenterixCommandContext
    {
        IFenterixCommand Command { get; set; }

        Object DataContext { get; set; }

    }
}

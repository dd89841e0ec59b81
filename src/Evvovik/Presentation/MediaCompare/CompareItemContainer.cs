/*
 * Hosts one compare item as content, with an X and Y position and a close command, all stored as
 * dependency properties so they can be bound and styled. CloseAction and CanCloseAction do not
 * hold their own state: both read through the stored CloseCommand. Setting either one replaces
 * CloseCommand with a new command that pairs the new delegate with the other half taken from the
 * current command. That half is null when no command exists yet.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Presentation.MediaCompare
{
    /// <summary>
    ///     Container that holds a compare item. Can be positioned relative to its parent.
    /// </summary>
    public class CompareItemContainer : ContentControl
    {
        /// <summary>
        /// Identifiers for the three bindable properties, all assigned once in the static
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty PositionYProperty;
        public static readonly DependencyProperty PositionXProperty;
        public static readonly DependencyProperty CloseCommandProperty;

        /// <summary>
        /// The DefaultStyleKey override makes WPF look up the theme style keyed by this type
        /// instead of the ContentControl style.
        /// </summary>
        static CompareItemContainer()
        {
            PositionYProperty = DependencyProperty.Register(
                nameof(PositionY), typeof(double), typeof(CompareItemContainer)
                );

            PositionXProperty = DependencyProperty.Register(
                nameof(PositionX), typeof(double), typeof(CompareItemContainer)
                );

            // Registered through DependencyPropertyUtil, which takes the property as an expression
            // instead of a name and type.
            CloseCommandProperty = DependencyPropertyUtil.Register<IFenterixUICommand, CompareItemContainer>(
                e => e.CloseCommand);

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompareItemContainer),
                new FrameworkPropertyMetadata(typeof(CompareItemContainer)));
        }

        public double PositionY
        {
            get { return (double) GetValue(PositionYProperty); }
            set { SetValue(PositionYProperty, value); }
        }

        public double PositionX
        {
            get { return (double) GetValue(PositionXProperty); }
            set { SetValue(PositionXProperty, value); }
        }

        /// <summary>
        /// Gives null when no command is set, otherwise the command's own Execute method.
        /// </summary>
        public Action<object> CloseAction
        {
            get
            {
                if (CloseCommand == null) return null;
                return CloseCommand.Execute;
            }
            // The new command's can-execute is the current CanCloseAction, so setting CloseAction
            // and then CanCloseAction leaves the second command calling into the first one's
            // Execute.
            set { CloseCommand = new FenterixUICommand(value, CanCloseAction); }
        }

        public IFenterixUICommand CloseCommand
        {
            get { return (IFenterixUICommand) GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public Func<object, bool> CanCloseAction
        {
            get
            {
                if (CloseCommand == null) return null;
                return CloseCommand.CanExecute;
            }
            // Builds a command from the current CloseAction, which is the previous command's
            // Execute, or null if there was none.
            set { CloseCommand = new FenterixUICommand(CloseAction, value); }
        }
    }
}

/*
 * Forwards a WPF routed command's CanExecute and Executed to an ICommand obtained through a data
 * binding. The constructor attaches private handlers to the base events. Each handler takes the
 * data context of the event's original source or source element and combines it with the command
 * parameter into the argument the target command expects. It then calls the target command and
 * marks the event handled. The target command comes from TargetCommandBinding, which is applied to
 * a private provider object whose Value is read on every event.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Presentation.Common.Commands
{
    public class FenterixCommandBinding : CommandBinding
    {
        private Binding _targetCommandBinding;
        /// <summary>
        /// Holds the bound target command. Its Value is read on each CanExecute and Executed, and
        /// it is null when no binding is set or the binding yields nothing.
        /// </summary>
        private DependencyPropertyProvider<ICommand> _targetCommand;

        public FenterixCommandBinding()
        {
            // Defaults to e.OriginalSource, the innermost element that raised the event, rather
            // than e.Source, the element as seen at this binding's level.
            OriginalSourceContext = true;
            // Handlers are attached to the base events directly, because the hiding events below
            // throw on add and remove.
            base.CanExecute += OnCanExecute;
            base.Executed += OnExecuted;
            _targetCommand = new DependencyPropertyProvider<ICommand>();
        }

        /// <summary>
        /// Just for internal usage. This command is for internal handling of commands in the FENTERIX.
        /// </summary>
        public new event CanExecuteRoutedEventHandler CanExecute
        {
            // Throws on subscription so that code holding this type cannot attach its own
            // handlers. The hiding is static, so a reference typed as CommandBinding still reaches
            // the base event.
            add => throw new FenterixInvalidOperationException("No direct event handling in this class.");
            remove => throw new FenterixInvalidOperationException("No direct event handling in this class.");
        }

        /// <summary>
        /// Just for internal usage. This command is for internal handling of commands in the FENTERIX.
        /// </summary>
        public new event ExecutedRoutedEventHandler Executed
        {
            add => throw new FenterixInvalidOperationException("No direct event handling in this class.");
            remove => throw new FenterixInvalidOperationException("No direct event handling in this class.");
        }

        /// <summary>
        /// Provides the data context from the original source control.
        /// </summary>
        public bool OriginalSourceContext { get; set; }

        /// <summary>
        /// The binding to the target command.
        /// </summary>
        public Binding TargetCommandBinding
        {
            get => _targetCommandBinding;
            set
            {
                // Assigning the same Binding instance again does nothing, which avoids clearing
                // and re-attaching it.
                if (value == _targetCommandBinding) return;
                _targetCommandBinding = value;

                // Drops the previous binding first so the provider holds at most the new one.
                BindingOperations.ClearAllBindings(_targetCommand);

                BindingOperations.SetBinding(_targetCommand, DependencyPropertyProvider<ICommand>.ValueProperty, _targetCommandBinding);
            }
        }

        /// <summary>
        /// Overload for callers that only need the yes/no answer.
        /// </summary>
        private static bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            return IsAssignableToGenericType(givenType, genericType, out var foundType);
        }

        /// <summary>
        /// Matches when givenType is itself a constructed form of genericType. Otherwise it climbs
        /// base types, but stops at the first base that is not generic and never checks interfaces.
        /// Example: for class SaveCommand : FenterixUICommand&lt;Arg&gt;, SaveCommand is not
        /// generic, its base FenterixUICommand&lt;Arg&gt; matches, and foundType becomes
        /// FenterixUICommand&lt;Arg&gt;; with a non-generic class between them the result is false.
        /// </summary>
        private static bool IsAssignableToGenericType(Type givenType, Type genericType, out Type foundType)
        {
            foundType = givenType;

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            foundType = null;

            Type baseType = givenType.BaseType;
            if (baseType == null || !baseType.IsGenericType)
                return false;

            return IsAssignableToGenericType(baseType, genericType, out foundType);
        }

        private void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no target command the event is left unhandled, so it keeps routing.
            if (_targetCommand.Value == null)
                return;

            var source = OriginalSourceContext ? e.OriginalSource : e.Source;
            var element = source as FrameworkElement;
            // Sources that are not a FrameworkElement are left unhandled as well.
            if (element == null)
                return;

            var param = BuildParameter(element.DataContext, e.Parameter);

            e.CanExecute = _targetCommand.Value.CanExecute(param);
            // Marking it handled stops the query from routing further, so no outer binding
            // overrides this answer.
            e.Handled = true;
        }

        private void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_targetCommand.Value == null)
                return;

            var source = OriginalSourceContext ? e.OriginalSource : e.Source;
            var element = source as FrameworkElement;
            if (element == null)
                return;

            // The argument is rebuilt here the same way as in OnCanExecute, so both calls see the
            // same kind of argument for the same event data.
            var param = BuildParameter(element.DataContext, e.Parameter);

            _targetCommand.Value.Execute(param);
            e.Handled = true;
        }

        private object BuildParameter(object dataContext, object parameter)
        {
            // Only commands deriving from FenterixUICommand<T> get a wrapped parameter; any other
            // ICommand receives the raw parameter.
            if (!IsAssignableToGenericType(_targetCommand.Value.GetType(), typeof(FenterixUICommand<>), out var openCommandType))
                return parameter;

            // For a found FenterixUICommand<T>, args[0] is T, the argument type the command
            // expects.
            var args = openCommandType.GetGenericArguments();
            if (args.Length == 0)
                return parameter;

            try
            {
                // The two-argument form is checked first, using the same base-type walk. A T
                // matching FenterixContextUICommandArg<,> is created with (dataContext,
                // parameter), one matching FenterixContextUICommandArg<> with dataContext alone,
                // and any other T gets the raw parameter.
                if (IsAssignableToGenericType(args[0], typeof(FenterixContextUICommandArg<,>)))
                    // parameter has 2 arguments
                    parameter = Activator.CreateInstance(args[0], new object[] { dataContext, parameter });
                else if (IsAssignableToGenericType(args[0], typeof(FenterixContextUICommandArg<>)))
                    // parameter only has one argument (source context)
                    parameter = Activator.CreateInstance(args[0], new[] { dataContext });
            }
            catch (Exception ex)
            {
                // Activator failures, such as T lacking a constructor for those argument types,
                // are rethrown with the original as inner exception. parameter is still the raw
                // value here because the assignment did not complete.
                throw new FenterixInvalidTypeException($"No matching ctor for type {args[0]} and parameter {parameter}.", ex);
            }

            return parameter;
        }
    }
}

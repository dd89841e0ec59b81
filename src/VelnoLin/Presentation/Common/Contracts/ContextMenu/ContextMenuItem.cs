/*
 * View model for one context-menu entry that WPF binds to. Any supplied command or delegate is
 * wrapped in a nested RelayCommand that always runs with the item's own CommandParameter. The
 * check and visibility predicates are evaluated against that same parameter on every read, and
 * TriggerUpdate re-raises their notifications together with CanExecuteChanged. Icon brushes are
 * resolved lazily from application resources or image keys and cached until a key changes. A
 * single shared Separator instance marks separators by reference identity.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Controls.Converter;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    /// <summary>
    /// Name and IsCheckable are fixed at construction; the other display properties raise
    /// PropertyChanged only when the stored value actually differs.
    /// </summary>
    public class ContextMenuItem : NotifyPropertyChangedBase
    {
        static ContextMenuItem()
        {
            // Built through the private constructor; IsSeparator compares against this one shared
            // instance by reference.
            Separator = new ContextMenuItem();
        }

        internal static ContextMenuItem Separator { get; }

        /// <summary>
        /// Execution and CanExecute are forwarded to the given command, but always with this item's
        /// CommandParameter rather than the argument WPF passes. Without isChecked the item is not
        /// checkable and reads unchecked; without isVisible it is always visible.
        /// </summary>
        public ContextMenuItem(string name, ICommand command, object commandParameter, Predicate<object> isChecked = null, Predicate<object> isVisible = null, IEnumerable<ContextMenuItem> items = null)
        {
            Name = name;
            IsCheckable = isChecked != null;
            Children = new ContextMenuCollection(items);
            _relayCommand = new RelayCommand(command, commandParameter);
            _isCheckedCallback = isChecked ?? (_ => false);
            _isVisibleCallback = isVisible ?? (_ => true);
            _isEnabled = true;
        }

        /// <summary>
        /// A null execute becomes a no-op and a null canExecute means always executable, both
        /// defaulted inside RelayCommand.
        /// </summary>
        public ContextMenuItem(string name, Action<object> execute, Predicate<object> canExecute = null, object commandParameter = null, Predicate<object> isChecked = null, Predicate<object> isVisible = null, IEnumerable<ContextMenuItem> items = null)
        {
            Name = name;
            IsCheckable = isChecked != null;
            Children = new ContextMenuCollection(items);
            _relayCommand = new RelayCommand(execute, canExecute, commandParameter);
            _isCheckedCallback = isChecked ?? (_ => false);
            _isVisibleCallback = isVisible ?? (_ => true);
            _isEnabled = true;
        }


        /// <summary>
        /// Submenu header: its own command does nothing and is always executable, so the item only
        /// acts as a parent for its items.
        /// </summary>
        public ContextMenuItem(string name, IEnumerable<ContextMenuItem> items, Predicate<object> isChecked = null, Predicate<object> isVisible = null)
        {
            Name = name;
            IsCheckable = isChecked != null;
            Children = new ContextMenuCollection(items);
            _relayCommand = new RelayCommand(_ => { }, _ => true, null);
            _isCheckedCallback = isChecked ?? (_ => false);
            _isVisibleCallback = isVisible ?? (_ => true);
            _isEnabled = true;
        }

        /// <summary>
        /// The command parameter is null here, so the wrapped command is always called with null;
        /// no visibility predicate is passed, so the item is always visible.
        /// </summary>
        public ContextMenuItem(string name, string text, ICommand command, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null)
            : this(name, command, null, ToPredicate(isChecked))
        {
            SetDescription(text, toolTip, iconResourceKey, categoryKey, null);
        }

        /// <summary>
        /// The parameterless delegates are wrapped to ignore the object argument; null stays null
        /// so the defaults apply, e.g. a null canExecute gives an always enabled command.
        /// </summary>
        public ContextMenuItem(string name, string text, Action execute, Func<bool> canExecute = null, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null, string disabledStateToolTip = null, Func<bool> isVisible = null)
            : this(name, execute == null ? null : (Action<object>)(_ => execute()), canExecute == null ? null : (Predicate<object>)(_ => canExecute()), null, ToPredicate(isChecked), ToPredicate(isVisible))
        {
            SetDescription(text, toolTip, iconResourceKey, categoryKey, disabledStateToolTip);
        }

        public ContextMenuItem(string name, string text, IEnumerable<ContextMenuItem> items, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null)
            : this(name, items, ToPredicate(isChecked))
        {
            SetDescription(text, toolTip, iconResourceKey, categoryKey, null);
        }

        /// <summary>
        /// Null maps to null so the receiving constructor's default (unchecked or visible) takes
        /// over.
        /// </summary>
        static Predicate<object> ToPredicate(Func<bool> isChecked) => isChecked == null ? null : (Predicate<object>)(_ => isChecked());

        void SetDescription(string text, string toolTip, string iconResourceKey, string categoryKey, string disabledStateToolTip)
        {
            Text = text;
            Tooltip = toolTip;
            IconResourceKey = iconResourceKey;
            CategoryKey = categoryKey;
            DisabledStateTooltip = disabledStateToolTip;
        }

        private ContextMenuItem()
        {
            Children = new ContextMenuCollection();
            _relayCommand = new RelayCommand(_ => { }, _ => true, null);
            _isCheckedCallback = _ => false;
            _isVisibleCallback = _ => true;
            _isEnabled = true;
        }

        public string Name { get; }

        private string _categoryKey = string.Empty;
        public string CategoryKey
        {
            get => _categoryKey;
            set
            {
                // Null, empty and whitespace all collapse to string.Empty, so e.g. setting "  " on
                // an empty key raises no change.
                var cleanValue = string.IsNullOrWhiteSpace(value)
                    ? string.Empty
                    : value;

                if (cleanValue != _categoryKey)
                {
                    _categoryKey = cleanValue;
                    this.RaisePropertyChanged(nameof(CategoryKey));
                }
            }
        }

        RelayCommand _relayCommand;

        public ICommand Command => _relayCommand;
        public object CommandParameter
        {
            get => _relayCommand.CommandParameter;
            set
            {
                // The object operator compares references, so an equal but separately boxed value
                // still counts as a change.
                if (value != _relayCommand.CommandParameter)
                {
                    _relayCommand.CommandParameter = value;
                    this.RaisePropertyChanged(nameof(CommandParameter));
                    // IsChecked, IsVisible and CanExecute all read this parameter, so their
                    // bindings must re-read it.
                    TriggerUpdate();
                }
            }
        }

        /// <summary>
        /// True only when an isChecked predicate was supplied.
        /// </summary>
        public bool IsCheckable { get; }
        
        public ContextMenuCollection Children { get; }

        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    this.RaisePropertyChanged(nameof(Text));
                    // CheckedStateText falls back to Text while it has no value of its own, so its
                    // binding must refresh too.
                    this.RaisePropertyChanged(nameof(CheckedStateText));
                }
            }
        }

        private string _checkedStateText;
        public string CheckedStateText
        {
            // Null or whitespace counts as unset; e.g. Text "Show" with no checked-state text
            // yields "Show".
            get =>
                string.IsNullOrWhiteSpace(_checkedStateText)
                    ? _text
                    : _checkedStateText;
            set
            {
                if (_checkedStateText != value)
                {
                    _checkedStateText = value;
                    this.RaisePropertyChanged(nameof(CheckedStateText));
                }
            }
        }

        string _tooltip;
        public string Tooltip
        {
            get => _tooltip;
            set
            {
                if (_tooltip != value)
                {
                    _tooltip = value;
                    this.RaisePropertyChanged(nameof(Tooltip));
                    // DisabledStateTooltip falls back to the tooltip, so it changes along with it.
                    this.RaisePropertyChanged(nameof(DisabledStateTooltip));
                }
            }
        }

        string _disabledStateTooltip;
        public string DisabledStateTooltip
        {
            get => string.IsNullOrWhiteSpace(_disabledStateTooltip)
                       ? _tooltip
                       : _disabledStateTooltip;
            set
            {
                if (_disabledStateTooltip != value)
                {
                    _disabledStateTooltip = value;
                    this.RaisePropertyChanged(nameof(DisabledStateTooltip));
                }
            }
        }

        string _iconResourceKey;

        string _iconBrushResourceKey;

        Brush _iconBrush;
        public Brush IconBrush
        {
            get
            {
                // Resolved on first read and cached; a null result is not kept, so the lookup
                // repeats on each read until a brush is found. The key setters clear this cache.
                if (_iconBrush == null)
                {
                    _iconBrush = TryGetIconBrush(_iconBrushResourceKey, _iconResourceKey);
                }

                return _iconBrush;
            }
        }

        string _checkedStateIconResourceKey;

        string _checkedStateIconBrushResourceKey;

        Brush _checkedStateIconBrush;
        public Brush CheckedStateIconBrush
        {
            get
            {
                if (_checkedStateIconBrush == null)
                {
                    _checkedStateIconBrush = TryGetIconBrush(_checkedStateIconBrushResourceKey, _checkedStateIconResourceKey);
                }

                // Falls back to the normal icon brush when no checked-state brush resolves.
                return _checkedStateIconBrush 
                    ?? IconBrush;
            }
        }
        /// <summary>
        /// Both are computed on each read; nothing reports when a predicate's answer changes, so
        /// the UI only picks up a new value after TriggerUpdate.
        /// </summary>
        public bool IsChecked => _isCheckedCallback(CommandParameter);
        public bool IsVisible => _isVisibleCallback(CommandParameter);

        readonly Predicate<object> _isCheckedCallback;
        readonly Predicate<object> _isVisibleCallback;

        bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value != _isEnabled)
                {
                    _isEnabled = value;
                    this.RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        public bool IsSeparator => ReferenceEquals(this, Separator);

        public string IconResourceKey
        {
            get => _iconResourceKey;
            set
            {
                var cleaned = EnsureWellFormedResourceKey(value);

                if (_iconResourceKey != cleaned)
                {
                    _iconResourceKey = cleaned;
                    _iconBrush = null;
                    this.RaisePropertyChanged(nameof(IconResourceKey));
                    this.RaisePropertyChanged(nameof(IconBrush));
                    // The checked-state key and brush fall back to the values set here, so their
                    // bindings are refreshed as well.
                    this.RaisePropertyChanged(nameof(CheckedStateIconResourceKey));
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrush));
                }
            }
        }

        public string IconBrushResourceKey
        {
            get => _iconBrushResourceKey;
            set
            {
                if (_iconBrushResourceKey != value)
                {
                    _iconBrushResourceKey = value;
                    _iconBrush = null;
                    this.RaisePropertyChanged(nameof(IconBrushResourceKey));
                    this.RaisePropertyChanged(nameof(IconBrush));
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrushResourceKey));
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrush));
                }
            }
        }

        public string CheckedStateIconResourceKey
        {
            // Falls back to IconResourceKey while no checked-state key is set; the setter stores
            // the prefixed form.
            get => _checkedStateIconResourceKey
                ?? IconResourceKey;
            set
            {
                var cleaned = EnsureWellFormedResourceKey(value);
                if (_checkedStateIconResourceKey != cleaned)
                {
                    _checkedStateIconResourceKey = cleaned;
                    _checkedStateIconBrush = null;
                    this.RaisePropertyChanged(nameof(CheckedStateIconResourceKey));
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrush));
                }
            }
        }

        public string CheckedStateIconBrushResourceKey
        {
            get => _checkedStateIconBrushResourceKey
                ?? IconBrushResourceKey;
            set
            {
                if (_checkedStateIconBrushResourceKey != value)
                {
                    _checkedStateIconBrushResourceKey = value;
                    _checkedStateIconBrush = null;
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrushResourceKey));
                    this.RaisePropertyChanged(nameof(CheckedStateIconBrush));
                }
            }
        }

        /// <summary>
        /// ContextMenuConfig.RefreshItems calls this for every non-separator item, so bound UI
        /// re-reads the predicates and the command state each time it runs.
        /// </summary>
        public void TriggerUpdate()
        {
            this.RaisePropertyChanged(nameof(IsVisible));
            this.RaisePropertyChanged(nameof(IsChecked));
            _relayCommand.RaiseCanExecuteChanged();
        }

        static Brush TryGetIconBrush(string iconBrushResourceKey, string iconResourceKey)
        {
            Brush result = null;
            
            // Resource lookup needs a running Application; without one, or without a brush key,
            // only the image key path is tried.
            if (!string.IsNullOrWhiteSpace(iconBrushResourceKey) 
                && Application.Current != null)
            {
                result = Application.Current.TryFindResource(iconBrushResourceKey) as Brush;
            }

            // Used when the brush key is absent, unresolved or names a resource that is not a
            // Brush; the result is null if both paths fail.
            if (result == null 
                && !string.IsNullOrWhiteSpace(iconResourceKey))
            {
                result = new ImageToCachedBrushConverter()
                    .Convert(
                        iconResourceKey, 
                        targetType: null, 
                        parameter: null, 
                        culture: null) as Brush;
            }

            return result;
        }

        private string EnsureWellFormedResourceKey(string resourceKey)
        {
            if (!string.IsNullOrWhiteSpace(resourceKey))
            {
                if (!resourceKey.StartsWith("pack://"))
                {
                    resourceKey = $"pack://application:,,,/{resourceKey}";
                }
            }

            return resourceKey;
        }

        /// <summary>
        /// ICommand adapter that ignores the argument passed by callers and always uses its own
        /// CommandParameter, which the item's CommandParameter property reads and writes.
        /// </summary>
        class RelayCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;
            public void RaiseCanExecuteChanged()
            {
                var handler = CanExecuteChanged;
                handler?.Invoke(this, EventArgs.Empty);
            }
            
            public object CommandParameter { get; set; }

            public RelayCommand(ICommand command, object commandParameter)
            {
                _command = command;
                // The wrapped command's methods are captured as delegates, and its
                // CanExecuteChanged is relayed through SubscribeCommand.
                _execute = command.Execute;
                _canExecute = command.CanExecute;

                CommandParameter = commandParameter;
                SubscribeCommand();
            }
            
            public RelayCommand(Action execute, Func<bool> canExecute)
            {
                _execute = execute != null
                    ? _ => execute()
                    : (Action<object>)(_ => { });

                _canExecute = canExecute != null 
                    ? _ => canExecute() 
                    : (Predicate<object>)(_ => true);

                CommandParameter = null;
                // With finalization suppressed here and in the delegate constructor, only the
                // command-wrapping constructor keeps the finalizer, and only it has a subscription
                // to remove.
                GC.SuppressFinalize(this);
            }
            
            public RelayCommand(Action<object> execute, Predicate<object> canExecute, object commandParameter)
            {
                _execute = execute ?? (_ => { });
                _canExecute = canExecute ?? (_ => true);
                CommandParameter = commandParameter;

                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Removes the relay handler from the wrapped command when this wrapper is finalized;
            /// it does nothing when no command was wrapped.
            /// </summary>
            ~RelayCommand()
            {
                UnsubscribeCommand();
            }

            /// <summary>
            /// The argument is ignored; e.g. WPF passing null still runs the action with
            /// CommandParameter.
            /// </summary>
            public void Execute(object parameter) => _execute(CommandParameter);

            public bool CanExecute(object parameter) => _canExecute(CommandParameter);

            private void SubscribeCommand()
            {
                if (_command != null)
                {
                    // Relays the wrapped command's CanExecuteChanged to OnCommandCanExecuteChanged
                    // through WeakEventHandlerFactory.
                    _command.CanExecuteChanged += WeakEventHandlerFactory.AddHandler(OnCommandCanExecuteChanged);
                }
            }

            private void UnsubscribeCommand()
            {
                if (_command != null)
                {
                    _command.CanExecuteChanged -= WeakEventHandlerFactory.RemoveHandler(OnCommandCanExecuteChanged);
                }
            }

            private void OnCommandCanExecuteChanged(object sender, EventArgs e)
            {
                // Re-raised with this wrapper as sender, so listeners of the item's Command
                // receive it.
                var handler = CanExecuteChanged;
                handler?.Invoke(this, EventArgs.Empty);
            }

            readonly Action<object> _execute;
            readonly Predicate<object> _canExecute;
            readonly ICommand _command;
        }
    }
}

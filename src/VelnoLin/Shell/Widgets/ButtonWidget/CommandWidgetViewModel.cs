/*
 * Adapts a command widget model for button views. The model's Excecute and CanExcecute become a
 * bindable command. Display data such as icon, tooltips, category, size and group comes from a
 * visualization info. The model is given a callback it can invoke to make the command re-query
 * CanExcecute. Id and Name are copied once at construction, while the other display properties
 * read the info object on each access.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Presentation.Controls.Converter;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;

namespace VelnoLin.Shell.Widgets.ButtonWidget
{
    public class CommandWidgetViewModel<TContext> : ViewModelBase, ICommandWidgetViewModel
    {
        private readonly ICommandWidgetModel<TContext> _commandWidgetModel;
        private readonly CommandWidgetVisualizationInfo _visualizationInfo;
        private Brush _iconBrush;
        private string _id;
        private string _name;
        private ICommand _widgetCommand;

        public CommandWidgetViewModel(ICommandWidgetModel<TContext> widgetModel, CommandWidgetVisualizationInfo visualizationInfo)
        {
            _visualizationInfo = visualizationInfo;

            _commandWidgetModel = widgetModel;
            // The command must exist before the callback below is handed to the model.
            // UpdateWidgetCommand casts WidgetCommand and calls a method on it, which would
            // dereference null if the model invoked the callback before this assignment.
            WidgetCommand = new FenterixUICommand(_commandWidgetModel.Excecute, _commandWidgetModel.CanExcecute);

            // Gives the model a way to make bound controls re-evaluate CanExcecute after its own
            // state changes.
            _commandWidgetModel.UpdateWidgetCommand = UpdateWidgetCommand;

            Id = widgetModel.Id;
            // Copied now, so a later change to the shared info's Name does not reach this
            // instance. ButtonWidgetViewFactory rewrites that Name on every Create.
            Name = visualizationInfo.Name;
        }

        /// <summary>
        /// Computed on every read from the model's current context; nothing in this class raises a
        /// change notification for it.
        /// </summary>
        public bool IsEnabled { get { return _commandWidgetModel.IsReadyForContext(_commandWidgetModel.Context); } }

        public WidgetCategoryViewModel Category { get { return _visualizationInfo.Category; } }

        public WidgetPresentationSize PresentationSize { get { return _visualizationInfo.PresentationSize; } }

        public string Id
        {
            get
            {
                return _id;
            }
            private set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                _name = value;
            }
        }

        public virtual string Icon
        {
            get
            {
                return _visualizationInfo.Icon;
            }
        }

        public Brush IconBrush
        {
            get
            {
                // The brush is resolved lazily and cached once it is non-null. A named application
                // resource is tried first, then the Icon string is converted to a brush. If both
                // fail, the field stays null and the whole lookup runs again on the next read.
                if (_iconBrush == null)
                {
                    // Application.Current is null when no WPF Application object exists, so the
                    // resource lookup is skipped in that case.
                    if (!string.IsNullOrWhiteSpace(IconBrushResourceName) && Application.Current != null)
                    {
                        _iconBrush = Application.Current.TryFindResource(IconBrushResourceName) as Brush;
                    }

                    if (_iconBrush == null && !string.IsNullOrWhiteSpace(Icon))
                    {
                        var imageConverter = new ImageToCachedBrushConverter();
                        _iconBrush = imageConverter.Convert(Icon, null, null, null) as Brush;
                    }
                }

                return _iconBrush;
            }
        }

        public virtual string IconBrushResourceName
        {
            get
            {
                return _visualizationInfo.IconBrushResourceName;
            }
        }

        public virtual ICommand WidgetCommand
        {
            get
            {
                return _widgetCommand;
            }
            private set
            {
                _widgetCommand = value;
            }
        }

        public string ToolTipEnabled
        {
            get
            {
                return _visualizationInfo.ToolTipEnabled;
            }
        }

        public string ToolTipDisabled
        {
            get
            {
                return _visualizationInfo.ToolTipDisabled;
            }
        }

        public string Group
        {
            get
            {
                return _visualizationInfo.Group;
            }
        }

        public bool HighLightWhenDisabled
        {
            get
            {
                return _visualizationInfo.HighLightWhenDisabled;
            }
        }

        public IWidgetModel Model { get { return _commandWidgetModel; } }

        /// <summary>
        /// Assumes WidgetCommand is still the FenterixUICommand created in the constructor. An override
        /// of WidgetCommand returning another type makes this cast throw.
        /// </summary>
        protected virtual void UpdateWidgetCommand()
        {
            ((FenterixUICommand)WidgetCommand).RaiseCanExecuteChanged();
        }
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Exception;
using VelnoLin.Tools.Types;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    /// <summary>
    /// Shows the widgets of its toolbar model: each time the model takes new widgets, a view is
    /// made for each by the factory for its type, and the arbiter orders them into toolbar items.
    /// </summary>
    public class ToolbarViewModel : NotifyPropertyChangedBase, IToolbarViewModel
    {
        private readonly IEnumerable<IWidgetViewFactory> _widgetViewFactories;
        private readonly IWidgetToolbarItemOrderArbiter _orderArbiter;
        private IToolbarModel _model;

        public ToolbarViewModel(IEnumerable<IWidgetViewFactory> widgetViewFactories, IWidgetToolbarItemOrderArbiter orderArbiter)
        {
            _widgetViewFactories = widgetViewFactories;
            _orderArbiter = orderArbiter;
            ToolbarItems = new ObservableCollection<IWidgetToolbarItemViewModel>();
        }

        public ObservableCollection<IWidgetToolbarItemViewModel> ToolbarItems { get; }

        /// <summary>
        /// The view model follows the model it is given and leaves the one it had.
        /// </summary>
        public IToolbarModel Model
        {
            get => _model;
            set
            {
                if (ReferenceEquals(_model, value))
                    return;

                if (_model != null)
                    _model.WidgetsModifiedCallback = null;

                _model = value;

                if (_model != null)
                {
                    _model.WidgetsModifiedCallback = UpdateToolbarItems;
                    UpdateToolbarItems(_model.Widgets);
                }
                else
                {
                    UpdateToolbarItems(Enumerable.Empty<IWidgetModel>());
                }

                RaisePropertyChanged(nameof(Model));
            }
        }

        private void UpdateToolbarItems(IEnumerable<IWidgetModel> widgets)
        {
            var views = widgets.Select(CreateView).ToList();

            foreach (var view in ToolbarItems.SelectMany(item => item.ToolbarItems).ToList())
                view.ViewModel?.Dispose();
            ToolbarItems.Clear();

            foreach (var toolbarItem in _orderArbiter.OrderWidgets(views))
                ToolbarItems.Add(toolbarItem);
        }

        /// <summary>
        /// Uses the factory made for the widget's own type, else one for a type it derives from.
        /// </summary>
        private IWidgetView CreateView(IWidgetModel widget)
        {
            var widgetType = widget.GetType();
            var factory = _widgetViewFactories.FirstOrDefault(f => f.WidgetCreationType == widgetType)
                          ?? _widgetViewFactories.FirstOrDefault(f => f.WidgetCreationType != null && f.WidgetCreationType.IsAssignableFrom(widgetType));
            if (factory == null)
                throw new WidgetViewFactoryNotFoundException($"No widget view factory creates views for {widgetType.FullName}.");

            var contextType = widgetType.GetInterfaces()
                .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IWidgetModel<>))
                .GetGenericArguments()[0];

            return (IWidgetView)typeof(IWidgetViewFactory).GetMethod(nameof(IWidgetViewFactory.Create))
                .MakeGenericMethod(contextType)
                .Invoke(factory, new object[] { widget });
        }
    }
}

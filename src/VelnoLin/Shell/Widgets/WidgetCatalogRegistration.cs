namespace VelnoLin.Shell.Widgets
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;
    using Contracts.Exceptions;
    using VelnoLin.Tools.Extensions.Container;
    using VelnoLin.Tools.Extensions.Container.Contracts;

    /// <summary>
    /// Creates a widget through the container, with its category handed to the constructor, and
    /// adds it to the catalog as the prototype for its context type.
    /// </summary>
    public class WidgetCatalogRegistration : IWidgetCatalogRegistration
    {
        private readonly IFenterixContainer _container;
        private readonly IWidgetCatalog _widgetCatalog;

        /// <summary/>
        public WidgetCatalogRegistration(IFenterixContainer container, IWidgetCatalog widgetCatalog)
        {
            _container = container;
            _widgetCatalog = widgetCatalog;
        }

        /// <summary>
        /// The widget is registered under its name as an IWidgetModel. A widget that does not
        /// implement IWidgetModel of a context cannot be offered for one and is refused.
        /// </summary>
        public void RegisterWidget<TWidget>(string widgetName, WidgetCategories category, IEnumerable<IRegistrationCategory> registrationCategories) where TWidget : IWidgetModel
        {
            var contextType = typeof(TWidget).GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IWidgetModel<>))
                .Select(i => i.GetGenericArguments()[0])
                .FirstOrDefault();
            if (contextType == null)
                throw new WidgetModelWithContextNotImplementedException($"The widget {typeof(TWidget).FullName} does not implement IWidgetModel<TContext>.");

            var categoryModel = new WidgetCategoryModel { Type = category };
            _container.Register<IWidgetModel, TWidget>(widgetName, new FenterixInjectionConstructor(GetConstructorValues<TWidget>(widgetName, categoryModel)));
            var widget = _container.Resolve<IWidgetModel>(widgetName);

            typeof(IWidgetCatalog).GetMethod(nameof(IWidgetCatalog.Register))
                .MakeGenericMethod(contextType)
                .Invoke(_widgetCatalog, new object[] { widget, registrationCategories });
        }

        /// <summary>
        /// One value for each parameter of the widget's first constructor: the category model for a
        /// WidgetCategoryModel parameter, the widget's name for a string (its id), else the parameter's
        /// type for the container to resolve.
        /// </summary>
        private static object[] GetConstructorValues<TWidget>(string widgetName, WidgetCategoryModel categoryModel)
        {
            return typeof(TWidget).GetConstructors().First().GetParameters()
                .Select(p => p.ParameterType == typeof(WidgetCategoryModel) ? categoryModel : p.ParameterType == typeof(string) ? widgetName : (object)p.ParameterType)
                .ToArray();
        }
    }
}

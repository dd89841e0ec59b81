using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Exports the widgetFactory and registry for a widget.
    /// </summary>
    public interface IWidgetCatalogRegistration
    {
        /// <summary>
        /// Registers widget type TWidget under a name and category.
        /// </summary>
        void RegisterWidget<TWidget>(string widgetName, WidgetCategories category, IEnumerable<IRegistrationCategory> registrationCategories) where TWidget : IWidgetModel;
    }
}

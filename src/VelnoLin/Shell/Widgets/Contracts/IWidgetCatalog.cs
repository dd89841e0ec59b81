/*
 * Registry of widget models typed by their context. Each widget is registered with its
 * registration categories. Get receives a context plus a predicate over such categories to choose
 * the widgets it returns.
 */
using System.Collections.Generic;

namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for the Widget catalog
    /// </summary>
    public interface IWidgetCatalog
    {
        IEnumerable<IWidgetModel<TContext>> Get<TContext>(TContext context, System.Func<IEnumerable<IRegistrationCategory>, bool> registrationCategoryComparer);

        void Register<TContext>(IWidgetModel<TContext> widget, IEnumerable<IRegistrationCategory> registrationCategories);

        void Unregister<TContext>(IWidgetModel<TContext> widget);

        void Clear();
    }
}

namespace VelnoLin.Shell.Widgets
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts;

    /// <summary>
    /// Holds one prototype of each registered widget with the toolbar categories it is registered
    /// for. Get hands out clones, so each toolbar owns its widgets.
    /// </summary>
    public class WidgetCatalog : IWidgetCatalog
    {
        private readonly object _lock = new object();
        private readonly List<KeyValuePair<IWidgetModel, IEnumerable<IRegistrationCategory>>> _widgets =
            new List<KeyValuePair<IWidgetModel, IEnumerable<IRegistrationCategory>>>();

        /// <summary>
        /// Returns a clone of each widget working on TContext whose categories the comparer
        /// accepts, in the order of registration. A clone is given the context and keeps it only if
        /// it is ready for it (a check may read its Context); else it stays
        /// without context.
        /// </summary>
        public IEnumerable<IWidgetModel<TContext>> Get<TContext>(TContext context, Func<IEnumerable<IRegistrationCategory>, bool> registrationCategoryComparer)
        {
            List<KeyValuePair<IWidgetModel, IEnumerable<IRegistrationCategory>>> widgets;
            lock (_lock)
            {
                widgets = _widgets.ToList();
            }

            var result = new List<IWidgetModel<TContext>>();
            foreach (var entry in widgets)
            {
                if (!(entry.Key is IWidgetModel<TContext> prototype) || !registrationCategoryComparer(entry.Value))
                    continue;

                var widget = prototype.Clone();
                widget.Context = context;
                if (!widget.IsReadyForContext(context))
                    widget.Context = default;
                result.Add(widget);
            }

            return result;
        }

        /// <summary>
        /// Registering a widget again replaces its categories.
        /// </summary>
        public void Register<TContext>(IWidgetModel<TContext> widget, IEnumerable<IRegistrationCategory> registrationCategories)
        {
            var categories = (registrationCategories ?? Enumerable.Empty<IRegistrationCategory>()).ToList();
            lock (_lock)
            {
                var index = _widgets.FindIndex(entry => ReferenceEquals(entry.Key, widget));
                var entry = new KeyValuePair<IWidgetModel, IEnumerable<IRegistrationCategory>>(widget, categories);
                if (index < 0)
                    _widgets.Add(entry);
                else
                    _widgets[index] = entry;
            }
        }

        public void Unregister<TContext>(IWidgetModel<TContext> widget)
        {
            lock (_lock)
            {
                _widgets.RemoveAll(entry => ReferenceEquals(entry.Key, widget));
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _widgets.Clear();
            }
        }
    }
}

/*
 * Holds a toolbar's widget list and replaces it from a supplied set. Initialize acts only when
 * some supplied widget is not already held or forceInitialize is set. It then resets held widgets
 * that are absent from the new set, refills the list with the distinct supplied widgets in order,
 * and reports a copy of the list through WidgetsModifiedCallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Shell.Widgets.Toolbar
{
    public class ToolbarModel : IToolbarModel
    {
        private readonly List<IWidgetModel> _widgets;

        public ToolbarModel()
        {
            _widgets = new List<IWidgetModel>();
        }

        public IEnumerable<IWidgetModel> Widgets => _widgets;

        public Action<IEnumerable<IWidgetModel>> WidgetsModifiedCallback { get; set; }

        public string Name { get; set; }

        public bool IsVisible { get; set; }

        public void Initialize(IEnumerable<IWidgetModel> widgets, bool forceInitialize)
        {
            // The set is materialized once because several later steps enumerate it.
            var suppliedWidgets = widgets as IList<IWidgetModel> ?? widgets.ToList();
            var widgetsToInitialize = GetWidgetsToUpdate(suppliedWidgets).ToList();

            // With nothing new and no force, the list, the widgets and the callback are left
            // untouched. When forced with an empty set, every held widget is reset and the list is
            // emptied.
            if (!forceInitialize && widgetsToInitialize.IsNullOrEmpty())
            {
                return;
            }

            // Dropped widgets are reset before the list is cleared, while they are still reachable.
            ResetContextOfAWidgets(Widgets.Except(suppliedWidgets));

            _widgets.Clear();
            // Supplied widgets that were already held are kept, so after supplying A and B
            // while holding B, both A and B remain.
            _widgets.AddRange(suppliedWidgets.Distinct());
            // The callback receives a new list rather than the internal one.
            WidgetsModifiedCallback.InvokeIfNotNull(_widgets.ToList());
        }

        private void ResetContextOfAWidgets(IEnumerable<IWidgetModel> widgets)
        {
            var widgetsAsList = widgets as IList<IWidgetModel> ?? widgets.ToList();
            if (widgetsAsList.Any())
            {
                widgetsAsList.ForEach(widgetModel => widgetModel.Reset());
            }
        }

        /// <summary>
        /// Yields the supplied widgets that are not yet held: supplying A and B while holding B
        /// gives A, and an empty supply gives nothing.
        /// </summary>
        private IEnumerable<IWidgetModel> GetWidgetsToUpdate(IEnumerable<IWidgetModel> widgets)
        {
            var widgetsAsList = widgets as IList<IWidgetModel> ?? widgets.ToList();
            if (!widgetsAsList.IsNullOrEmpty())
            {
                var widgetsToInitialize = widgetsAsList.Except(Widgets).ToList();
                return widgetsToInitialize;
            }

            return Enumerable.Empty<IWidgetModel>();
        }
    }
}

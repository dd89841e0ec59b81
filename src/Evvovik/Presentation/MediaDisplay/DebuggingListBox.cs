/*
 * A ListBox that writes debug-level log entries for initialization, added children, item
 * collection changes and ItemsSource swaps, then hands each call to the base ListBox so its
 * behavior is unchanged. The remaining overrides only forward to the base. All instances share one
 * logger.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Presentation.MediaDisplay
{
    public class DebuggingListBox : ListBox
    {
        /// <summary>
        /// Created once when the type is initialized; every instance logs through this logger under
        /// the DebuggingListBox type.
        /// </summary>
        private static readonly ILogger StaticLogger = LoggerService.GetInstance().GetLogger(typeof(DebuggingListBox));

        /// <summary>
        ///     BeginInit before any properties are set
        /// </summary>
        public override void BeginInit()
        {
            // The log entry is written before the base call, so it precedes anything the base
            // initialization does.
            StaticLogger.DebugFormat("BeginInit");
            base.BeginInit();
        }

        /// <summary>
        ///     EndInit
        /// </summary>
        public override void EndInit()
        {
            StaticLogger.DebugFormat("EndInit");
            base.EndInit();
        }

        protected override void AddChild(object value)
        {
            StaticLogger.DebugFormat("AddChild New {0}", value);
            base.AddChild(value);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Logged before base handling, so the entry reflects the change as it was received.
            DebugOutput("OnItemsChanged::", e);

            base.OnItemsChanged(e);
        }
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // Both the replaced source and the new source are included in the entry.
            StaticLogger.DebugFormat("OnItemsSourceChanged Old: {0}, New {1}", oldValue, newValue);
            base.OnItemsSourceChanged(oldValue, newValue);
        }
        /// <summary>
        /// Measure and arrange pass through to the base ListBox without logging.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            return base.ArrangeOverride(arrangeBounds);
        }

        /// <summary>
        /// The template, style and group style hooks forward to the base without logging.
        /// </summary>
        protected override void OnItemTemplateChanged(DataTemplate oldItemTemplate, DataTemplate newItemTemplate)
        {
            base.OnItemTemplateChanged(oldItemTemplate, newItemTemplate);
        }

        protected override void OnItemTemplateSelectorChanged(DataTemplateSelector oldItemTemplateSelector, DataTemplateSelector newItemTemplateSelector)
        {
            base.OnItemTemplateSelectorChanged(oldItemTemplateSelector, newItemTemplateSelector);
        }

        protected override void OnItemContainerStyleChanged(Style oldItemContainerStyle, Style newItemContainerStyle)
        {
            base.OnItemContainerStyleChanged(oldItemContainerStyle, newItemContainerStyle);
        }

        protected override void OnItemContainerStyleSelectorChanged(StyleSelector oldItemContainerStyleSelector, StyleSelector newItemContainerStyleSelector)
        {
            base.OnItemContainerStyleSelectorChanged(oldItemContainerStyleSelector, newItemContainerStyleSelector);
        }

        protected override void OnGroupStyleSelectorChanged(GroupStyleSelector oldGroupStyleSelector, GroupStyleSelector newGroupStyleSelector)
        {
            base.OnGroupStyleSelectorChanged(oldGroupStyleSelector, newGroupStyleSelector);
        }

        /// <summary>
        /// Writes the action, then the count and first item of each non-null item list. An empty
        /// list logs its count with empty text in place of the item, such as " New: 0 () ". For a
        /// Reset change both lists are null, so only the action is logged.
        /// </summary>
        private static void DebugOutput(string prefix, NotifyCollectionChangedEventArgs e)
        {
            StaticLogger.Debug(prefix + e.Action);
            // Null lists are skipped, so Count is read only on a list that exists.
            if (e.NewItems != null)
                StaticLogger.Debug(" New: " + e.NewItems.Count + " (" + (e.NewItems.Count>0?e.NewItems[0]:string.Empty) + ") ");
            if (e.OldItems != null)
                StaticLogger.Debug(" Old: " + e.OldItems.Count + " (" + (e.OldItems.Count > 0 ? e.OldItems[0] : string.Empty) + ") ");
        }
    }
}

/*
 * Provides static helpers for building report content. One synchronously pumps the current
 * dispatcher so queued binding work runs, but only if reflection shows that dispatcher processing
 * is not disabled. The other turns an arbitrary value into a flow-document Block.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Evvovik.Sidexis.Presentation.Common.Reporting
{
    public static class ReportHelper
    {
        /// <summary>
        /// http://stackoverflow.com/a/14692246
        /// </summary>
        public static void FlushPendingBindingOperations()
        {
            if (!CanFlushBindingOperations())
            {
                return;
            }
            // At this point there are some pending binding operations queued on the dispatcher
            // that run at ContextIdle priority.
            // By pumping the dispatcher at the lower ApplicationIdle priority, we make sure that all bindings
            // will be initiated.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.ApplicationIdle, (Action) (() => { }));
        }

        /// <summary>
        /// Chooses by runtime type. A Block is returned unchanged, and an Inline is wrapped in a
        /// Paragraph. A binding becomes a bound Run inside a Paragraph. Anything else is shown as
        /// its ToString text, and null gives an empty Run. For example, 42 becomes a Paragraph
        /// holding a Run with the text "42". dataContext is used only in the binding case.
        /// </summary>
        public static Block ConvertToBlock(object dataContext, object data)
        {
            Block block = data as Block;
            if (block == null)
            {
                Inline inline = data as Inline;
                if (inline != null)
                {
                    block = new Paragraph(inline);
                }
                else
                {
                    BindingBase binding = data as BindingBase;
                    if (binding != null)
                    {
                        Run run = new Run();
                        // When the context is itself a binding, the Run's DataContext is bound
                        // rather than assigned, and this is set up before the Text binding is
                        // attached.
                        BindingBase contextBinding = dataContext as BindingBase;
                        if (contextBinding != null)
                        {
                            run.SetBinding(FrameworkContentElement.DataContextProperty, contextBinding);
                        }
                        else
                        {
                            run.DataContext = dataContext;
                        }
                        run.SetBinding(Run.TextProperty, binding);
                        block = new Paragraph(run);
                    }
                    else
                    {
                        block = new Paragraph(new Run {Text = data == null ? string.Empty : data.ToString()});
                    }
                }
            }
            return block;
        }

        /// <summary>
        /// Reads the dispatcher's private _disableProcessingCount by reflection. If the field is
        /// not found or the count is not zero, flushing is skipped.
        /// </summary>
        private static bool CanFlushBindingOperations()
        {
            FieldInfo disableProcessingFieldInfo = typeof(Dispatcher).GetField("_disableProcessingCount", BindingFlags.NonPublic | BindingFlags.Instance);
            return disableProcessingFieldInfo != null && ((int)disableProcessingFieldInfo.GetValue(Dispatcher.CurrentDispatcher)) == 0;
        }
    }
}

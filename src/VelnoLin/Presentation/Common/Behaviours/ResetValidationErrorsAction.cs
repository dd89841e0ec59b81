/*
 * Clears validation errors from an element's data bindings whenever the action fires, which by
 * default is when the element's IsVisibleChanged event is raised. Invoke queues the reset on the
 * element's dispatcher. The reset walks the public static DependencyProperty fields of the
 * element's type, which are looked up once per type and cached. Each bound property whose binding
 * currently has an error is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace VelnoLin.Presentation.Common.Behaviours
{
    [DefaultTrigger(typeof(FrameworkElement), typeof(System.Windows.Interactivity.EventTrigger), "IsVisibleChanged")]
    public class ResetValidationErrorsAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Keyed by concrete element type and shared by every instance; entries are added on first
        /// lookup and never removed.
        /// </summary>
        private static Dictionary<Type, List<FieldInfo>> _cache = new Dictionary<Type, List<FieldInfo>>();

        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject != null && !DesignerProperties.GetIsInDesignMode(this.AssociatedObject))
            {
                // Queued on the dispatcher, so the reset runs after Invoke returns rather than
                // inside it.
                AssociatedObject.Dispatcher.BeginInvoke(new Action(ResetBindingErrors), DispatcherPriority.Normal, Array.Empty<object>());
            }
        }

        private void ResetBindingErrors()
        {
            foreach (var field in GetFieldInfos(AssociatedObject))
            {
                // Static fields are read with a null target; values that are not
                // DependencyProperty instances are skipped.
                if (field.GetValue(null) is DependencyProperty dProp)
                {
                    if (BindingOperations.IsDataBound(AssociatedObject, dProp))
                    {
                        var be = BindingOperations.GetBindingExpression(AssociatedObject, dProp);
                        if (be != null)
                        {
                            if (be.HasError)
                            {
                                Validation.ClearInvalid(be);
                            }
                        }
                    }
                }
            }
        }
        private IEnumerable<FieldInfo> GetFieldInfos(FrameworkElement element)
        {
            var type = element.GetType();
            if (!_cache.Keys.Contains(type))
            {
                // With Static, FlattenHierarchy also returns public static fields declared on base
                // classes, so a TextBox also yields the properties declared on Control and
                // FrameworkElement.
                var fieldlist = base.AssociatedObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty).Where(field => field.FieldType == typeof(DependencyProperty)).ToList();
                _cache.Add(type, fieldlist);
            }
            return _cache[type];
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts.Behaviours;

namespace VelnoLin.Presentation.Common.Behaviours
{
    /// <summary>
    /// Manages observers for when the main window size changes
    /// and applies their view adjustment rules.
    /// </summary>
    public abstract class MainWindowSizingVisualRuleManager
    {
        /// <summary>
        /// Backing value for <see cref="IsEnabledProperty"/>.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty;

        /// <summary>
        /// Backing value for <see cref="VisualRuleProperty"/>.
        /// </summary>
        public static readonly DependencyProperty VisualRuleProperty;

        /// <summary>
        /// Provides a lookup table for Dependency Objects that need to observe resizing.
        /// 
        /// This is kept in memory only. There is no persistent configuration for this at this time.
        /// </summary>
        private static readonly List<WeakReference> LookupTable;

        /// <summary>
        /// The lookup table is created before the properties are registered, because registration
        /// wires up the change callbacks that read and write the table.
        /// </summary>
        static MainWindowSizingVisualRuleManager()
        {
            LookupTable = new List<WeakReference>();

            VisualRuleProperty = DependencyProperty.RegisterAttached("VisualRule", typeof(IVisualRule), typeof(MainWindowSizingVisualRuleManager), new FrameworkPropertyMetadata(null, HandleSizingStrategyChanged));
            IsEnabledProperty = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(MainWindowSizingVisualRuleManager), new FrameworkPropertyMetadata(false, HandleIsEnabledChanged));
        }

        /// <summary>
        /// Sets the flag for observing main window size changes and applying <see cref="IVisualRule"/>s.
        /// </summary>
        /// <param name="dependencyObject">The dependency object that needs care applied.</param>
        /// <param name="enabled">Whether or not changes should be observed and acted upon.</param>
        public static void SetIsEnabled(DependencyObject dependencyObject, bool enabled) => dependencyObject.SetValue(IsEnabledProperty, enabled);

        /// <summary>
        /// Gets the <see cref="IVisualRule"/> assigned to a particular dependency object.
        /// </summary>
        /// <param name="dependencyObject">The dependency object that needs care applied.</param>
        public static IVisualRule GetVisualRule(DependencyObject dependencyObject) => (IVisualRule)dependencyObject.GetValue(VisualRuleProperty);

        /// <summary>
        /// Sets the <see cref="IVisualRule"/> for a particular dependency object
        /// to remeasure itself based on window size.
        /// </summary>
        /// <param name="dependencyObject">The dependency object that needs care applied.</param>
        /// <param name="visualRule">The rules to follow when responding to window changes.</param>
        public static void SetVisualRule(DependencyObject dependencyObject, IVisualRule? visualRule)
        {
            dependencyObject.SetValue(VisualRuleProperty, visualRule);
        }

        /// <summary>
        /// Gets whether or not the dependency object is observing main window size changes and applying <see cref="IVisualRule"/>s.
        /// </summary>
        public static bool GetIsEnabled(DependencyObject dependencyObject) => (bool)dependencyObject.GetValue(IsEnabledProperty);

        /// <summary>
        /// Removes obsoleted references from <see cref="LookupTable"/>.
        /// </summary>
        private static void CleanUpLookUp()
        {
            // The dead entries are copied with ToList first, because removing items from the list
            // while Where is still enumerating it would throw.
            foreach (var weakReference in LookupTable.Where(weakReference => !weakReference.IsAlive).ToList())
            {
                LookupTable.Remove(weakReference);
            }
        }

        /// <summary>
        /// Handles the initial binding and notification for assigning an <see cref="IVisualRule"/> to a dependency object.
        /// </summary>
        private static void HandleSizingStrategyChanged(object dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            // A rule that is assigned while IsEnabled is still false is not applied here. It is
            // applied later, when HandleIsEnabledChanged reads the rule back after the flag turns
            // on.
            if (eventArgs.NewValue is not IVisualRule visualRule) return;

            if (dependencyObject is null) return;

            if (!GetIsEnabled((DependencyObject)dependencyObject)) return;

            if (Application.Current is null) return;

            if (Application.Current.MainWindow is null) return;

            // The window's own Width and Height are the fallback. They are replaced by the
            // content's actual size when the content is a FrameworkElement, so the rule sees the
            // same kind of size that HandleSizeChanged later passes it.
            var currentSize = new Size(Application.Current.MainWindow.Width, Application.Current.MainWindow.Height);

            if (Application.Current.MainWindow.Content is FrameworkElement content)
            {
                currentSize = new Size(content.ActualWidth, content.ActualHeight);
            }

            visualRule.ApplyRule(currentSize, dependencyObject);
        }

        /// <summary>
        /// Adjusts the dependency object's view based on main window size changes and the applicable <see cref="IVisualRule"/>(s).
        /// </summary>
        private static void HandleIsEnabledChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            CleanUpLookUp();

            // Entries are matched by reference to the target, so enabling the same element twice
            // leaves a single entry in the table.
            var weakReference = LookupTable.FirstOrDefault(weakReference => weakReference.Target == dependencyObject);
            var onOrOff = GetIsEnabled((DependencyObject)dependencyObject);

            if (weakReference is null && onOrOff)
            {
                weakReference = new WeakReference(dependencyObject);

                LookupTable.Add(weakReference);
            }
            else if (weakReference is not null && !onOrOff)
            {
                LookupTable.Remove(weakReference);
            }

            if (onOrOff)
            {
                if (Application.Current?.MainWindow is null) return;

                // Both properties are read before the element is known to be laid out. Before the
                // first layout pass, ActualWidth and ActualHeight are 0, and the window's Width
                // can be NaN.
                Size currentSize = Application.Current.MainWindow.Content is FrameworkElement content
                    ? new Size(content.ActualWidth, content.ActualHeight)
                    : new Size(Application.Current.MainWindow.Width, Application.Current.MainWindow.Height);

                var visualRule = GetVisualRule((DependencyObject)dependencyObject);

                if (visualRule is not null)
                {
                    visualRule.ApplyRule(currentSize, dependencyObject);
                }

                // The handler is detached before it is attached, so calling this again for each
                // newly enabled element never registers it more than once.
                SubscribeEvents();

                return;
            }

            // The window events stay subscribed as long as any live tracked element is still
            // enabled. Only the last element to opt out stops the observation.
            if (LookupTable.Select(keys => keys.Target as DependencyObject).Any(obj => obj != null && GetIsEnabled(obj))) return;

            UnsubscribeEvents();
        }

        /// <summary>
        /// Re-applies all observing <see cref="IVisualRule"/>s when the main window size changes.
        /// </summary>
        private static void HandleSizeChanged(object sender, object eventArgs)
        {
            // Entries to drop are collected first and removed after the loop, because removing
            // them inside the foreach would invalidate the enumerator.
            var deadWeakReferences = new List<WeakReference>();

            foreach (var weakReference in LookupTable)
            {
                var visitor = weakReference.Target as DependencyObject;

                // An element that has been collected, or that is no longer enabled, is removed
                // from the table here instead of in a separate cleanup pass.
                if (visitor is null || !GetIsEnabled(visitor))
                {
                    deadWeakReferences.Add(weakReference);

                    continue;
                }

                var visualRule = GetVisualRule(visitor);

                if (visualRule is not null)
                {
                    // The cast holds because both subscription targets raise SizeChanged, which
                    // always delivers SizeChangedEventArgs.
                    visualRule.ApplyRule(((SizeChangedEventArgs)eventArgs).NewSize, visitor);
                }
            }

            foreach (var deadWeakReference in deadWeakReferences)
            {
                LookupTable.Remove(deadWeakReference);
            }
        }

        /// <summary>
        /// Observes main window size changes.
        /// </summary>
        private static void SubscribeEvents()
        {
            if (Application.Current is null) return;

            if (Application.Current.MainWindow is null) return;

            var framework = Application.Current.MainWindow.Content as FrameworkElement;

            // The handler is attached to the content element when there is one, and to the window
            // otherwise. If the window's content is swapped after subscribing, the old element
            // keeps the handler.
            if (framework is null)
            {
                Application.Current.MainWindow.SizeChanged -= HandleSizeChanged;
                Application.Current.MainWindow.SizeChanged += HandleSizeChanged;

                return;
            }

            framework.SizeChanged -= HandleSizeChanged;
            framework.SizeChanged += HandleSizeChanged;
        }

        /// <summary>
        /// Stops observing main window size changes.
        /// </summary>
        private static void UnsubscribeEvents()
        {
            if (Application.Current is null) return;

            if (Application.Current.MainWindow is null) return;

            var framework = Application.Current.MainWindow.Content as FrameworkElement;

            if (framework is not null)
            {
                framework.SizeChanged -= HandleSizeChanged;
            }

            // Both possible targets are detached, because which one was subscribed depends on what
            // the content was at the time of subscription.
            Application.Current.MainWindow.SizeChanged -= HandleSizeChanged;
        }
    }
}

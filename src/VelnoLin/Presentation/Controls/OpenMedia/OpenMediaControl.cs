/*
 * Shows the phases of an OpenMediaViewModel as tabs in a template-supplied TabControl and sizes
 * the tab headers to fill the control's width. OnApplyTemplate captures the tab control, sizes the
 * headers and selects the default phase. Class handlers registered once in the static constructor
 * send bubbling clicks, selection changes and size changes to instance methods. A click on a
 * button inside the selected tab opens that button's workspace and raises WorkSpaceSelected. The
 * handlers do nothing until the template has been applied, because they rely on the captured
 * tabControl field.
 */
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace VelnoLin.Presentation.Controls.OpenMedia
{
    using TabControl = System.Windows.Controls.TabControl;
    using Control = System.Windows.Controls.Control;

	[TemplatePart(Name = "PART_TabControl", Type = typeof(TabControl))]
	public class OpenMediaControl : Control
	{
		/// <summary>
		/// Each change runs OnViewModelChanged, which selects the phase holding the default
		/// workspace.
		/// </summary>
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			"ViewModel", typeof(OpenMediaViewModel), typeof(OpenMediaControl), new PropertyMetadata(new PropertyChangedCallback(HandleViewModelChanged)));

		public static readonly DependencyProperty TabHeaderTemplateProperty = DependencyProperty.Register(
			"TabHeaderTemplate", typeof(DataTemplate), typeof(OpenMediaControl), new PropertyMetadata(null));

		public static readonly DependencyProperty TabContentTemplateProperty = DependencyProperty.Register(
			"TabContentTemplate", typeof(DataTemplate), typeof(OpenMediaControl), new PropertyMetadata(null));

		/// <summary>
		/// Each instance sets its own command in the constructor, replacing the null default.
		/// </summary>
		public static readonly DependencyProperty ResetTabsProperty = DependencyProperty.Register(
			"ResetTabs", typeof(IFenterixUICommand), typeof(OpenMediaControl), new PropertyMetadata(null));

		/// <summary>
		/// When true, every visible tab gets an equal share of the width, and selection changes no
		/// longer trigger a resize.
		/// </summary>
		public static readonly DependencyProperty SameSizedHeadersProperty = DependencyProperty.Register(
			"SameSizedHeaders", typeof(bool), typeof(OpenMediaControl), new PropertyMetadata(default(bool)));

		/// <summary>
		/// When true and only one tab is visible, that tab takes half the width, leaving the other
		/// half empty.
		/// </summary>
		public static readonly DependencyProperty ShowPlaceholderProperty = DependencyProperty.Register(
			"ShowPlaceholder", typeof(bool), typeof(OpenMediaControl), new PropertyMetadata(default(bool)));

		/// <summary>
		/// Bubbles up from this control after a workspace button in the selected tab has opened its
		/// workspace.
		/// </summary>
		public static readonly RoutedEvent WorkSpaceSelectedEvent = EventManager.RegisterRoutedEvent(
			"WorkSpaceSelected", 
			RoutingStrategy.Bubble, 
			typeof(RoutedEventHandler), 
			typeof(OpenMediaControl));

		public event RoutedEventHandler WorkSpaceSelected
		{
			add => AddHandler(WorkSpaceSelectedEvent, value);
			remove => RemoveHandler(WorkSpaceSelectedEvent, value);
		}

		/// <summary>
		/// Null until OnApplyTemplate runs. If the template has no PART_TabControl, a detached new
		/// TabControl is stored, and events from the template never match it.
		/// </summary>
		private TabControl tabControl;

		static OpenMediaControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(OpenMediaControl), new FrameworkPropertyMetadata(typeof(OpenMediaControl)));
			// These class handlers also receive events bubbling up from any descendant, so each
			// instance method filters on OriginalSource.
			EventManager.RegisterClassHandler(typeof(OpenMediaControl), ButtonBase.ClickEvent, new RoutedEventHandler(HandleButtonClicked));
			EventManager.RegisterClassHandler(typeof(OpenMediaControl), Selector.SelectionChangedEvent, new SelectionChangedEventHandler(HandleSelectionChanged));
			EventManager.RegisterClassHandler(typeof(OpenMediaControl), FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler(HandleSizeChanged));
		}

		public OpenMediaControl()
		{
			// Selecting index 0 returns to the first tab. The lambda reads the field when it runs,
			// so it sees the tab control captured by the template.
			ResetTabs = new FenterixUICommand(o =>
			{
				tabControl.SelectedIndex = 0;
			});
		}

		public IFenterixUICommand ResetTabs
		{
			get => (IFenterixUICommand)GetValue(ResetTabsProperty);
			set => SetValue(ResetTabsProperty, value);
		}

		public bool SameSizedHeaders
		{
			get => (bool)GetValue(SameSizedHeadersProperty);
			set => SetValue(SameSizedHeadersProperty, value);
		}

		public bool ShowPlaceholder
		{
			get => (bool)GetValue(ShowPlaceholderProperty);
			set => SetValue(ShowPlaceholderProperty, value);
		}

		public DataTemplate TabContentTemplate
		{
			get => (DataTemplate)GetValue(TabContentTemplateProperty);
			set => SetValue(TabContentTemplateProperty, value);
		}

		public DataTemplate TabHeaderTemplate
		{
			get => (DataTemplate)GetValue(TabHeaderTemplateProperty);
			set => SetValue(TabHeaderTemplateProperty, value);
		}

		public OpenMediaViewModel ViewModel
		{
			get => (OpenMediaViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			tabControl = Template.FindName("PART_TabControl", this) as TabControl ?? new TabControl();
			// The first sizing pass runs here because earlier SizeChanged events found no tab
			// control.
			ResizeSelectedItem(tabControl);
			OnViewModelChanged();
		}

		private static void HandleButtonClicked(object sender, object args)
		{
			(sender as OpenMediaControl)?.OnHandleButtonClicked((RoutedEventArgs)args);
		}

		private static void HandleSelectionChanged(object sender, object args)
		{
			(sender as OpenMediaControl)?.OnSelectionChanged((SelectionChangedEventArgs)args);
		}

		private static void HandleSizeChanged(object sender, object args)
		{
			// SizeChanged also bubbles up from child elements. Only a resize of the control itself
			// recomputes the header widths.
			if (!(((RoutedEventArgs)args).OriginalSource is OpenMediaControl control)) return;
			control.OnSizeChanged((SizeChangedEventArgs)args);
		}

		private static void HandleViewModelChanged(object dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			if (dependencyObject is null) return;
			(dependencyObject as OpenMediaControl)?.OnViewModelChanged();
		}

		private void OnHandleButtonClicked(RoutedEventArgs args)
		{
			if (!(args.OriginalSource is ButtonBase buttonBase)) return;

			// The button's nearest ItemsControl ancestor identifies which tab's content it sits
			// in.
			var parent = VisualTreeTools.FindParent<ItemsControl>(buttonBase);
			if (tabControl is null || buttonBase is null || parent is null) return;

			var container = tabControl.ItemContainerGenerator.ContainerFromItem(tabControl.SelectedItem) as TabItem;
			if (container is null) return;
			// Clicks in content not belonging to the selected tab are ignored, because the
			// containers' DataContexts differ.
			if (parent.DataContext != container.DataContext) return;

			// The clicked workspace's button opens the selected media in it.
			(buttonBase.DataContext as WorkspaceViewModel)?.Open();
			var routedEventArgs = new RoutedEventArgs(WorkSpaceSelectedEvent, this);
			RaiseEvent(routedEventArgs);
		}

		private void OnViewModelChanged()
		{
			if (ViewModel is null || tabControl is null) return;

			// Picks the first phase with any workspace flagged IsDefault. If there is none, the
			// current selection stays.
			var phase = ViewModel.Phases.FirstOrDefault(p => p.NewWorkspaces.Any(w => w.IsDefault));
			if (phase is null) return;

			tabControl.SelectedItem = phase;
		}

		private void OnSelectionChanged(SelectionChangedEventArgs args)
		{
			if (!(args.OriginalSource is TabControl control) || tabControl is null || control != tabControl) return;

			// In same-sized mode, widths do not depend on which tab is selected.
			if (SameSizedHeaders) return;

			ResizeSelectedItem(control);
		}

		private void OnSizeChanged(SizeChangedEventArgs args)
		{
			ResizeSelectedItem(tabControl);
		}

		private void ResizeSelectedItem(TabControl control)
		{
			if (control is null) return;

			// Only horizontal tab strips are resized.
			if (control.TabStripPlacement == Dock.Left || control.TabStripPlacement == Dock.Right) return;

			var availableWidth = control.ActualWidth;
			// A zero ActualWidth means the control has not been laid out yet, so the sizing waits
			// for a later SizeChanged.
			if (availableWidth.Equals(0d)) return;

			// Here the selected tab stretches to fill whatever its row leaves over.
			if (!SameSizedHeaders && !ShowPlaceholder)
			{
				var selectedItem = control.SelectedItem;
				if (selectedItem is null) return;

				var tabItem = control.ItemContainerGenerator.ContainerFromItem(selectedItem) as TabItem;
				if (tabItem is null) return;

				// Resetting to auto width and updating layout makes the layout slot reflect the
				// tab's natural size, not a width stretched earlier.
				if (!double.IsNaN(tabItem.Width))
				{
					tabItem.Width = double.NaN;
					tabItem.UpdateLayout();
				}

				var oldSize = LayoutInformation.GetLayoutSlot(tabItem);

				var columnWidths = new List<Rect>();
				foreach (var item in control.Items)
				{
					var otherItem = control.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
					if (otherItem is null) continue;
					if (otherItem.Visibility == Visibility.Collapsed) continue;
					if (otherItem == tabItem) continue;

					if (!double.IsNaN(otherItem.Width))
					{
						otherItem.Width = double.NaN;
						otherItem.UpdateLayout();
					}

					var otherItemSize = LayoutInformation.GetLayoutSlot(otherItem);
					// When headers wrap onto several rows, only tabs sharing the selected tab's
					// bottom edge count as its row.
					if (otherItemSize.Bottom != oldSize.Bottom) continue;
					columnWidths.Add(otherItemSize);
				}

				var sum = columnWidths.Sum(w => w.Width);

				// For example, a width of 600 with other tabs of 150 and 200 gives the selected
				// tab 250. If the others exceed the width, it is clamped to 0.
				var size = Math.Max(0, control.ActualWidth - sum);
				tabItem.Width = size;

				return;
			}

			var viewItems = new List<TabItem>();
			foreach (var item in control.Items)
			{
				var tabItem = control.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
				if (tabItem is null || tabItem.Visibility == Visibility.Collapsed) continue;
				viewItems.Add(tabItem);
			}

			if (viewItems.Count == 0) return;

			// For example, a width of 600 with three visible tabs gives 200 each. With
			// ShowPlaceholder and a single tab, it gets 300.
			var width = ShowPlaceholder && viewItems.Count == 1
				? Math.Max(0, control.ActualWidth / 2)
				: Math.Max(0, control.ActualWidth / viewItems.Count);

			foreach (var tabItem in viewItems)
			{
				tabItem.Width = width;
			}
		}
	}
}

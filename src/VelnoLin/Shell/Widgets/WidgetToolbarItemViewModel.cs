/*
 * Holds a widget category and its own observable copy of the widget views for one toolbar
 * accordion section. It exposes the list directly and as a view grouped by each item's
 * ViewModel.Group, and its id joins the category's display name and icon.
 */
namespace VelnoLin.Shell.Widgets
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Data;
	using VelnoLin.Presentation.Controls.Contracts;
	using Contracts;

	/// <summary/>
	public class WidgetToolbarItemViewModel : IWidgetToolbarItemViewModel, IAccordionItemId
	{
		private ICollectionView _toolbarItemsView;
		private readonly ObservableCollection<IWidgetView> m_toolbarItems;
		private readonly WidgetCategoryViewModel m_category;

		/// <summary/>
		public WidgetToolbarItemViewModel(WidgetCategoryViewModel widgetCategoryView, IEnumerable<IWidgetView> widgetViews)
		{
			m_category = widgetCategoryView;
			m_toolbarItems = new ObservableCollection<IWidgetView>(widgetViews);
		}

		/// <summary/>
		public ObservableCollection<IWidgetView> ToolbarItems => m_toolbarItems;

		/// <summary/>
		public ICollectionView ToolbarItemsView
		{
			get
			{
				// Built once on first read and cached, so every caller shares one view; because
				// its source is the live collection, later additions still show up.
				if (_toolbarItemsView == null)
				{
					var viewSource = new CollectionViewSource { Source = ToolbarItems };
					// The path is resolved on each item, so items sharing a ViewModel.Group value
					// fall under one group header.
					viewSource.GroupDescriptions.Add(new PropertyGroupDescription("ViewModel.Group"));

					_toolbarItemsView = viewSource.View;
				}

				return _toolbarItemsView;
			}
		}

		/// <summary/>
		public WidgetCategoryViewModel Category => m_category;

		/// <summary/>
		public string GetItemId() => $"{Category.DisplayName}{Category.Icon}";
	}
}

/*
 * Builds visualization info from a presentation size and a category view model, which the injected
 * factory creates. The category comes either from an enum value or from a display name.
 */
namespace VelnoLin.Shell.Widgets
{
	using Contracts;

	/// <summary/>
	public class WidgetVisualizationInfoFactory : IWidgetVisualizationInfoFactory
	{
		private IWidgetCategoryViewModelFactory _widgetCategoryViewModelFactory;

		/// <summary/>
		public WidgetVisualizationInfoFactory(IWidgetCategoryViewModelFactory widgetCategoryViewModelFactory)
		{
			_widgetCategoryViewModelFactory = widgetCategoryViewModelFactory;
		}

		/// <summary/>
		public WidgetVisualizationInfo Create(WidgetCategories widgetCategory, WidgetPresentationSize presentationSize)
		{
			return Create(string.Empty, widgetCategory, presentationSize);
		}

		/// <summary/>
		public WidgetVisualizationInfo Create(string categoryDisplayName, WidgetPresentationSize presentationSize)
		{
			return Create(categoryDisplayName, WidgetCategories.None, presentationSize);
		}

		/// <summary>
		/// Both public overloads funnel here and fill the input they lack with a blank. An enum
		/// category gets an empty display name, and a named category gets WidgetCategories.None.
		/// The factory then builds the category from that pair.
		/// </summary>
		private WidgetVisualizationInfo Create(string categoryDisplayName, WidgetCategories widgetCategory, WidgetPresentationSize presentationSize)
		{
			var widgetVisualizationInfo = new WidgetVisualizationInfo();

			widgetVisualizationInfo.Category = _widgetCategoryViewModelFactory.Create(widgetCategory, categoryDisplayName);
			widgetVisualizationInfo.PresentationSize = presentationSize;

			return widgetVisualizationInfo;
		}
	}
}

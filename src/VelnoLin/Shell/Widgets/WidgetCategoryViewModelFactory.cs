namespace VelnoLin.Shell.Widgets
{
    using Contracts;

    /// <summary>
    /// Builds the display data of a widget category: the display name when one is given, else the
    /// name of the predefined category.
    /// </summary>
    public class WidgetCategoryViewModelFactory : IWidgetCategoryViewModelFactory
    {
        /// <summary/>
        public WidgetCategoryViewModel Create(WidgetCategories category, string displayName = "")
        {
            return new WidgetCategoryViewModel
            {
                DisplayName = string.IsNullOrEmpty(displayName) ? category.ToString() : displayName
            };
        }
    }
}

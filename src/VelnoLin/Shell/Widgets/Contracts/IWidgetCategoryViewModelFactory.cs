namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Interface for the widget category factory.
    /// </summary>
    public interface IWidgetCategoryViewModelFactory
    {
        /// <summary>
        /// Creates the specified category.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        WidgetCategoryViewModel Create(WidgetCategories category, string displayName = "");
    }
}

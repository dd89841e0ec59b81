using System;
using System.Collections.ObjectModel;
using System.Windows.Media;


namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Settings section with ordered categories.
    /// </summary>
    public interface ISection
    {
        /// <summary>
        /// Raised after AddCategory or RemoveCategory changes Categories.
        /// </summary>
        event Action CategoriesChanged;
        /// <summary>
        /// Key used by ISettingsManager.GetSection to find this section.
        /// </summary>
        string Key { get; }
        string DisplayName { get; }
        string Title { get; }
        ImageSource Icon { get; }
        /// <summary>
        /// The address that the icon was loaded from; null when the section was given its icon directly.
        /// </summary>
        Uri IconUri { get; }
        ReadOnlyCollection<ICategory> Categories { get; }
        /// <summary>
        /// Lower values come first when sections are ordered.
        /// </summary>
        int OrderHint { get; }
        /// <summary>
        /// Each of the three contents is optional and may be null.
        /// </summary>
        ICategory AddCategory(string key,
            string displayName,
            int orderHint,
            IContent stationSpecificContent = null,
            IContent globalContent = null,
            IContent undefinedContent = null,
            bool resetOnActivation = false);
        /// <summary>
        /// Removes a category returned by AddCategory.
        /// </summary>
        void RemoveCategory(ICategory category);
    }
}

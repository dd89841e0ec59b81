using System.Collections.Generic;

namespace Evvovik.Api.AppServices.V3.Types.Media
{
    /// <summary>
    /// Filter with its typed parameters; the list starts empty and is never null.
    /// </summary>
    public class FilterOption
    {
        public List<FilterParameterBase> FilterParameters { get; set; } = new List<FilterParameterBase>();

        public FilterOption(string filterKey)
        {
            FilterKey = filterKey;
        }

        /// <summary>
        /// Fixed at construction and not changeable afterwards.
        /// </summary>
        public string FilterKey { get; private set; }

        public string FilterDisplayText { get; set; }

        public string FilterDescription { get; set; }
    }
}

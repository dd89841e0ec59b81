using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a median filter factory
    /// </summary>
    public class MedianFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        /// <summary>
        /// Returns a name of the factory
        /// </summary>
        public string Name => "MedianFilter";
        
        /// <summary>
        /// Create filter instance
        /// </summary>
        /// <param name="filterParameters">Parameter object to pass information</param>
        public IFenterixViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // The parameter object is ignored; each call returns a fresh MedianFilter, and all
            // such filters compare equal because the filter has no settings.
            return new MedianFilter();
        }
    }
}

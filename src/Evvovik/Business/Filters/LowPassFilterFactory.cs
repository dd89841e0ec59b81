using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a low pass filter factory
    /// </summary>
    public class LowPassFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        /// <summary>
        /// Returns a name of the factory
        /// </summary>
        public string Name => "LowPassFilter";
        
        /// <summary>
        /// Create filter instance
        /// </summary>
        /// <param name="filterParameters">Parameter object to pass information</param>
        public IFenterixViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // The parameter object is ignored; each call returns a fresh LowPassFilter, and all
            // such filters compare equal because the filter has no settings.
            return new LowPassFilter();
        }
    }
}

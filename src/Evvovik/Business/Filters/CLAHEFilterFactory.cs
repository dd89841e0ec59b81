using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a CLAHE filter factory
    /// </summary>
    public class CLAHEFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        /// <summary>
        /// Returns a name of the factory
        /// </summary>
        public string Name => "CLAHEFilter";
        
        /// <summary>
        /// Create filter instance
        /// </summary>
        /// <param name="filterParameters">Parameter object to pass information</param>
        public IFenterixViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // The parameter object is ignored; every call returns a new CLAHEFilter with no
            // settings, so filters from this factory always compare equal.
            return new CLAHEFilter();
        }
    }
}

using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a relief filter factory
    /// </summary>
    public class ReliefFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        /// <summary>
        /// Returns a name of the factory
        /// </summary>
        public string Name => "ReliefFilter";

        /// <summary>
        /// Create filter instance
        /// </summary>
        /// <param name="filterParameters">Parameter object to pass information</param>
        public IFenterixViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // The parameter object is ignored; each call returns a fresh ReliefFilter, and all
            // instances compare equal since it has no settings.
            return new ReliefFilter();
        }
    }
}

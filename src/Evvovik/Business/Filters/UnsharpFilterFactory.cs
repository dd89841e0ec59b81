using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Represents a unsharp filter factory
    /// </summary>
    public class UnsharpFilterFactory : IFenterixFilterFactory<IFenterixViewFilter>
    {
        /// <summary>
        /// Returns a name of the factory
        /// </summary>
        public string Name => "UnsharpFilter";

        /// <summary>
        /// Create filter instance
        /// </summary>
        /// <param name="filterParameters">Parameter object to pass information</param>
        public IFenterixViewFilter CreateFilter(IFilterHandle filterParameters)
        {
            // Only sharpen parameters produce a filter; any other parameter type, including null,
            // yields null instead of an error.
            var unsharpFilterParameters = filterParameters as UnsharpFilterParameters;
            if (unsharpFilterParameters == null)
            {
                return null;
            }

            return new UnsharpFilter(unsharpFilterParameters);
        }
    }
}

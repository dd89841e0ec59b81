/*
 * Creates a new snippet repository for the given culture on every call, so the resources are read
 * again each time.
 */
using System.Globalization;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Exposure.Common
{
    public class SnippetRepositoryFactory : ISnippetRepositoryFactory
    {
        public ISnippetRepository CreateLocalizedRepo(CultureInfo culture)
        {
            return new SnippetRepository(culture);
        }
    }
}

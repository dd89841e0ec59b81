/*
 * Implements the filter factory contract with CreateFilter always returning null, and Name never
 * assigned, so it reads null.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace WELVEZA.Dummies
{
    public class FenterixFilterFactoryDummy : IFenterixFilterFactory<IFenterixDataFilterPlugin>
    {
        public IFenterixDataFilterPlugin CreateFilter(IFilterHandle filterHandle)
        {
            return null;
        }

        public string Name { get; private set; }
    }
}

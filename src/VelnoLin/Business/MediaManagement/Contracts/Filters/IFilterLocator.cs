/*
 * Looks up view filter instances and data filter plugins by filter handle, plus a presence check.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFilterLocator
    {
        IFenterixViewFilter TryGetViewFilterInstance(IFilterHandle filterHandle);
        bool HasFilter(IFilterHandle filterHandle);

        IFenterixDataFilterPlugin TryGetDataFilterPlugin(IFilterHandle filterHandle);
    }
}

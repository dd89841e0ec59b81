/*
 * Generic filter factory, covariant in T, that creates filters from a handle.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFenterixFilterFactory<out T>
    {
        string Name { get; }
        T CreateFilter(IFilterHandle filterHandle);
    }
}

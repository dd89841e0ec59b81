using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;

namespace VelnoLin.Business.MediaManagement.Filters
{
    /// <summary>
    /// Finds the view filters and data filter plug-ins of the registered filter factories: the factory whose name is
    /// the handle's name creates the filter for it.
    /// </summary>
    public class FilterLocator : IFilterLocator
    {
        private readonly IEnumerable<IFenterixFilterFactory<IFenterixViewFilter>> _viewFilterFactories;
        private readonly IEnumerable<IFenterixFilterFactory<IFenterixDataFilterPlugin>> _dataFilterFactories;

        public FilterLocator(IEnumerable<IFenterixFilterFactory<IFenterixViewFilter>> viewFilterFactories,
            IEnumerable<IFenterixFilterFactory<IFenterixDataFilterPlugin>> dataFilterFactories)
        {
            _viewFilterFactories = viewFilterFactories;
            _dataFilterFactories = dataFilterFactories;
        }

        public IFenterixViewFilter TryGetViewFilterInstance(IFilterHandle filterHandle)
        {
            return filterHandle == null ? null : FactoryFor(_viewFilterFactories, filterHandle)?.CreateFilter(filterHandle);
        }

        public bool HasFilter(IFilterHandle filterHandle)
        {
            return filterHandle != null && FactoryFor(_viewFilterFactories, filterHandle) != null;
        }

        public IFenterixDataFilterPlugin TryGetDataFilterPlugin(IFilterHandle filterHandle)
        {
            return filterHandle == null ? null : FactoryFor(_dataFilterFactories, filterHandle)?.CreateFilter(filterHandle);
        }

        private static IFenterixFilterFactory<T> FactoryFor<T>(IEnumerable<IFenterixFilterFactory<T>> factories, IFilterHandle filterHandle)
        {
            return factories.FirstOrDefault(factory => factory.Name == filterHandle.Name);
        }
    }
}

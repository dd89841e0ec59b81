/*
 * Collects widget configurations in insertion order in a list and exposes them for enumeration.
 * Duplicates are kept.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V2.Internal.Widgets
{
    internal class WidgetConfigurationPool
    {
        private readonly List<IWidgetConfiguration> _configurations = new List<IWidgetConfiguration>();

        public IEnumerable<IWidgetConfiguration> Configurations { get { return _configurations; } }

        public void Add(IWidgetConfiguration configuration)
        {
            _configurations.Add(configuration);
        }
    }
}

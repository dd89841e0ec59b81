/*
 * Collects widget configurations in the order they are registered; WidgetRegistrar adds to it and
 * command widgets search it. Configurations exposes the list itself, duplicates included.
 */
using System.Collections.Generic;

namespace Evvovik.Api.Common.V1.Internal.Shell
{
    internal class WidgetConfigurationPool
    {
        private readonly List<IWidgetConfiguration> _configurations = new List<IWidgetConfiguration>();

        public IEnumerable<IWidgetConfiguration> Configurations
        {
            get
            {
                return _configurations;
            }
        }

        public void Add(IWidgetConfiguration configuration)
        {
            _configurations.Add(configuration);
        }
    }
}

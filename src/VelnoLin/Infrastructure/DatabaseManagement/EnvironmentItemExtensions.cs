using System;
using System.Collections.Generic;
using System.Globalization;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Extensions for the <see cref="IEnumerable{ConfigurationItem}"/> type.
    /// </summary>
    public static class EnvironmentItemExtensions
    {
        /// <summary>
        /// Converts a <see cref="ConfigurationItem.Key"/> - <see cref="ConfigurationItem.Value"/> like configuration item collection 
        /// into an <see cref="EnvironmentItem"/> item representation.
        /// </summary>
        /// <param name="configurationItems">The configuration items.</param>
        /// <returns>The converted <see cref="EnvironmentItem"/> instance.</returns>
        internal static EnvironmentItem ToEnvironmentItem(this IEnumerable<ConfigurationItem> configurationItems)
        {
            // Keys absent from the collection leave the matching properties at their defaults, so
            // an empty collection yields an item with nothing set.
            var environmentItem = new EnvironmentItem();

            foreach (var configuration in configurationItems)
            {
                // Keys match case-insensitively by lowering with the invariant culture, so
                // "CurrentVersion" and "currentversion" both hit; if a key repeats, the last one
                // wins.
                if (configuration.Key.ToLower(CultureInfo.InvariantCulture) == "currentversion")
                {
                    environmentItem.DatabaseVersion = configuration.Value;
                }
                else if (configuration.Key.ToLower(CultureInfo.InvariantCulture) == "migrationstatus")
                {
                    environmentItem.MigrationStatus = configuration.ValueToInt();
                }
                else if (configuration.Key.ToLower(CultureInfo.InvariantCulture) == "provisioningstatus")
                {
                    environmentItem.ProvisioningStatus = configuration.ValueToInt();
                }
            }

            return environmentItem;
        }
    }
}

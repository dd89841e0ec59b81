/*
 * Groups settings categories into a section with a display name, an icon key, a new Guid key and
 * an increasing order number. The required first category is prepended to the params array, so a
 * section always has at least one category.
 */
namespace Evvovik.Api.Planning.V3.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    ///     A class that represents a settings section configuration.
    /// </summary>
    public sealed class SettingsSectionConfiguration
    {
        /// <summary>
        ///     Constructor for the settings section configuration class.
        /// </summary>
        public SettingsSectionConfiguration(string displayName, string iconResourceKey, SettingsCategoryConfiguration category, params SettingsCategoryConfiguration[] categories)
        {
            Assertion.NotNullOrWhiteSpace(displayName, ()=>displayName);
            Assertion.NotNullOrWhiteSpace(iconResourceKey, ()=>iconResourceKey);
            Assertion.NotNull(category, ()=>category);

            DisplayName = displayName;
            IconResourceKey = iconResourceKey;
            // Sections are numbered from 10000, so the first section gets 10000 and the second
            // gets 10001. This counter is separate from the category counters.
            OrderHint = _globalOrderHint++;
            Key = Guid.NewGuid();
            // A null params array counts as empty. ToList copies the sequence, so later changes to
            // the passed array do not reach Categories.
            Categories = new SettingsCategoryConfiguration[] { category }.Concat(categories ?? new SettingsCategoryConfiguration[0]).ToList();
        }

        internal string DisplayName { get; private set; }
        internal string IconResourceKey { get; private set; }
        internal Int32 OrderHint { get; private set; }
        internal Guid Key { get; private set; }
        internal IEnumerable<SettingsCategoryConfiguration> Categories { get; set; }

        private static Int32 _globalOrderHint = 10000;


    }
}

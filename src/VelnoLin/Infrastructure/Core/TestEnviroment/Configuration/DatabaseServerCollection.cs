/*
 * Holds the test environment's SQL server entries as an editable configuration collection. The
 * configuration system fills it through CreateNewElement and GetElementKey. Code can then add or
 * replace entries after loading, and callers enumerate typed elements.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration
{
    /// <summary>
    /// Represents a collection of <see cref="SqlServerElement"/> instances.
    /// </summary>
    internal class DatabaseServerCollection : ConfigurationElementCollection, IEnumerable<SqlServerElement>
    {
        public SqlServerElement this[int index]
        {
            get { return this.BaseGet(index) as SqlServerElement; }
            set
            {
                // Removing the old entry first makes the new one take its place at the same
                // position rather than shifting it.
                if (this.BaseGet(index) != null)
                {
                    this.BaseRemoveAt(index);
                }

                this.BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Adds a server defined elsewhere (the global configuration) to the merged section.
        /// </summary>
        public void Add(SqlServerElement element)
        {
            this.BaseAdd(element);
        }

        public new IEnumerator<SqlServerElement> GetEnumerator()
        {
            return this.Cast<SqlServerElement>().GetEnumerator();
        }

        /// <summary>
        /// Returning false lets Add and the indexer change the collection after it has been loaded
        /// from file.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SqlServerElement();
        }

        protected override object GetElementKey(ConfigurationElement configurationElement)
        {
            return VelnoLin.Infrastructure.Core.TestEnviroment.Settings.DatabaseSettingsKey.Create((SqlServerElement)configurationElement).GetConfigurationKey();
        }
    }
}

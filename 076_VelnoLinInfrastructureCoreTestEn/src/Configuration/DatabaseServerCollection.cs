using System.Configuration;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration
{
    /// <summary>
    /// Represents a collection of <see cref="SqlServerElement"/> instances.
    /// </summary>
    internal class DatabaseServerCollection : ConfigurationElementCollection
    {
        public SqlServerElement this[int index]
        {
            get { return this.BaseGet(index) as SqlServerElement; }
            // Assigning at an existing index replaces the element in place instead of shifting the
            // rest of the collection.
            set
            {
                if (this.BaseGet(index) != null)
                {
                    this.BaseRemoveAt(index);
                }

                this.BaseAdd(index, value);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new SqlServerElement();
        }

        protected override object GetElementKey(ConfigurationElement configurationElement)
        {
            // Keys come from the same key type the settings repository uses, so entries the
            // configuration system treats as duplicates are the same ones the repository would
            // reject.
            return VelnoLin.Infrastructure.Core.TestEnviroment.Settings.DatabaseSettingsKey.Create((SqlServerElement)configurationElement).GetConfigurationKey();
        }
    }
}

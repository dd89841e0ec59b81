using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.Configuration
{
    /// <summary>
    /// Represents a collection of <see cref="FileServerElement"/> instances.
    /// </summary>
    internal class FileServerCollection : ConfigurationElementCollection, IEnumerable<FileServerElement>
    {
        /// <summary>
        /// Gets or sets the FileServerElement at the specified index.
        /// </summary>
        /// <value>
        /// The FileServerElement.
        /// </value>
        public FileServerElement this[int index]
        {
            // Returns null rather than throwing when the stored element is not a
            // FileServerElement.
            get { return this.BaseGet(index) as FileServerElement; }
            set
            {
                // Removing the existing element first makes the setter a replacement at that
                // position; without it BaseAdd would insert and push later elements down by one.
                if (this.BaseGet(index) != null)
                {
                    this.BaseRemoveAt(index);
                }

                this.BaseAdd(index, value);
            }
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </summary>
        /// <returns>
        /// A new <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </returns>
        /// <summary>
        /// Adds a file server defined elsewhere (the global configuration) to the merged section.
        /// </summary>
        public void Add(FileServerElement element)
        {
            this.BaseAdd(element);
        }

        public new IEnumerator<FileServerElement> GetEnumerator()
        {
            return this.Cast<FileServerElement>().GetEnumerator();
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the configuration system for every file server entry read from the
            // section, so each entry is materialised as a FileServerElement.
            return new FileServerElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="configurationElement">Element from which to get the key.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement" />.
        /// </returns>
        protected override object GetElementKey(ConfigurationElement configurationElement)
        {
            // The key decides duplicate detection within the collection; two entries whose
            // FileServerSettingsKey yields the same configuration key are treated as the same
            // element by the configuration system.
            return FileServerSettingsKey.Create((FileServerElement)configurationElement).GetConfigurationKey();
        }
    }
}

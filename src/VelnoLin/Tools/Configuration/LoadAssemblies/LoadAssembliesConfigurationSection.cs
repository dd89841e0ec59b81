/*
 * Exposes the loadAssemblies configuration section as a lazily built, process-wide singleton, with
 * a lock guarding its creation.
 */
using System.Configuration;

namespace VelnoLin.Tools.Configuration.LoadAssemblies
{
    public class LoadAssembliesConfigurationSection : ConfigurationSection
    {
        #region Static Members
        /// <summary>
        /// Serializes every GetInstance call so that concurrent first calls build one instance.
        /// </summary>
        private static readonly object _lock = new object();
        #endregion

        #region Private Members
        /// <summary>
        /// Once assigned, it is returned for the life of the process and never rebuilt, even if the
        /// configuration file changes.
        /// </summary>
        private static LoadAssembliesConfigurationSection _section;
        #endregion

        #region Constructors
        private LoadAssembliesConfigurationSection()
            : base()
        { }
        #endregion

        #region Properties
        /// <summary>
        /// Not required, so a configuration without this element still loads.
        /// </summary>
        [ConfigurationProperty("LoadFromContext", IsRequired = false)]
        public LoadFromContext LoadFromContext
        {
            get
            {
                return (LoadFromContext)this["LoadFromContext"];
            }
            set
            {
                this["LoadFromContext"] = value;
            }
        }
        #endregion

        #region Static Methods
        public static LoadAssembliesConfigurationSection GetInstance()
        {
            // The null check and the assignment both sit inside the lock, so no caller can see a
            // half-filled instance.
            lock (_lock)
            {
                if (_section != null)
                {
                    return _section;
                }

                // The `as` cast yields null when the section is absent or is not of this type.
                LoadAssembliesConfigurationSection section = ConfigurationManager.GetSection("loadAssemblies") as LoadAssembliesConfigurationSection;
                // A fresh instance is built through the private constructor, and only
                // LoadFromContext is copied over from the loaded section.
                _section = new LoadAssembliesConfigurationSection();

                // With no section found, the singleton keeps the property in its unset state.
                if (section != null)
                {
                    _section.LoadFromContext = section.LoadFromContext;
                }

                return _section;
            }
        }
        #endregion 
    }
}

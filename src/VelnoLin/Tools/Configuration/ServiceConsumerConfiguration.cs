/*
 * Exposes one process-wide, writable copy of the "serviceConsumer" configuration section, holding
 * server name, transport schemes, ports and URL roots as strings. GetInstance reads the section
 * once under a lock, copies each value into a private instance and caches it. Every later caller
 * shares that object and sees any setter changes made through it. When the section is absent, the
 * cached instance answers each property with its declared default, for example "localhost" for the
 * server and "42928" for the data services port.
 */
using System.Configuration;

namespace VelnoLin.Tools.Configuration
{
    /// <summary>
    /// Holder for FENTERIX communication config data.
    /// </summary>
    public class ServiceConsumerConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Guards the first-time creation of _section so concurrent first callers cannot each build
        /// an instance.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Cached result of GetInstance; null until the first call and never reset, so edits to the
        /// config file after that call are not picked up.
        /// </summary>
        private static ServiceConsumerConfiguration _section;

        /// <summary>
        /// Private so other code reaches the shared object through GetInstance instead of creating
        /// its own.
        /// </summary>
        private ServiceConsumerConfiguration()
        {
        }

        /// <summary>
        /// Returns the instance of the <see cref="Configuration.ServiceConsumerConfiguration"/>.
        /// </summary>
        /// <returns>The instance of the <see cref="Configuration.ServiceConsumerConfiguration"/>.</returns>
        public static ServiceConsumerConfiguration GetInstance()
        {
            lock (_lock)
            {
                if (_section == null)
                {
                    // The as-cast yields null both when the section is missing and when it maps to
                    // another type; either way the fresh instance keeps its defaults.
                    var openedSection = ConfigurationManager.GetSection("serviceConsumer") as ServiceConsumerConfiguration;
                    // A new instance is built because an object returned by GetSection is
                    // read-only and its setters would throw; this one accepts them.
                    _section = new ServiceConsumerConfiguration();
                    if (openedSection != null)
                    {
                        // Values are copied one property at a time; a property added to the class
                        // must also be copied here or it will always report its default.
                        _section.RestRole = openedSection.RestRole;
                        _section.HttpTransport = openedSection.HttpTransport;
                        _section.AppServicesHttpTransport = openedSection.AppServicesHttpTransport;
                        _section.SecuredAppServicesHttpTransport = openedSection.SecuredAppServicesHttpTransport;
                        _section.Server = openedSection.Server;
                        _section.DataServicesPort = openedSection.DataServicesPort;
                        _section.SecuredDataServicesHttpTransport = openedSection.SecuredDataServicesHttpTransport;
                        _section.SecuredDataServicesPort = openedSection.SecuredDataServicesPort;
                        _section.AppServicesPort = openedSection.AppServicesPort;
                        _section.SecuredAppServicesPort = openedSection.SecuredAppServicesPort;
                        _section.HighSecuredAppServicesPort = openedSection.HighSecuredAppServicesPort;
                        _section.UrlRoot = openedSection.UrlRoot;
                        _section.AppServicesUrlRoot = openedSection.AppServicesUrlRoot;
                    }
                }

                return _section;
            }
        }

        /// <summary>
        /// Gets or sets FenterixRestRole.
        /// </summary>
        [ConfigurationProperty("FenterixRestRole", DefaultValue = "Standalone", IsRequired = false)]
        public string RestRole
        {
            // The config attribute keeps the Fenterix prefix while the property drops it, so the file
            // must use "FenterixRestRole".
            get => (string)this["FenterixRestRole"];
            // Setters write into the element's property bag; on the instance from GetInstance the
            // new value is seen by every caller.
            set => this["FenterixRestRole"] = value;
        }

        /// <summary>
        /// Gets or sets FenterixHttpTransport.
        /// </summary>
        [ConfigurationProperty("FenterixHttpTransport", DefaultValue = "https", IsRequired = false)]
        public string HttpTransport
        {
            get => (string)this["FenterixHttpTransport"];
            set => this["FenterixHttpTransport"] = value;
        }

        /// <summary>
        /// Gets or sets AppServicesHttpTransport.
        /// </summary>
        [ConfigurationProperty("AppServicesHttpTransport", DefaultValue = "http", IsRequired = false)]
        public string AppServicesHttpTransport
        {
            // Unlike the other transports, this one falls back to plain "http" when the attribute
            // is absent.
            get => (string)this["AppServicesHttpTransport"];
            set => this["AppServicesHttpTransport"] = value;
        }

        /// <summary>
        /// Gets or sets SecuredAppServicesHttpTransport.
        /// </summary>
        [ConfigurationProperty("SecuredAppServicesHttpTransport", DefaultValue = "https", IsRequired = false)]
        public string SecuredAppServicesHttpTransport
        {
            get => (string)this["SecuredAppServicesHttpTransport"];
            set => this["SecuredAppServicesHttpTransport"] = value;
        }

        /// <summary>
        /// Gets or sets SecuredDataServicesHttpTransport.
        /// </summary>
        [ConfigurationProperty("SecuredDataServicesHttpTransport", DefaultValue = "https", IsRequired = false)]
        public string SecuredDataServicesHttpTransport
        {
            get => (string)this["SecuredDataServicesHttpTransport"];
            set => this["SecuredDataServicesHttpTransport"] = value;
        }

        /// <summary>
        /// Gets or sets FenterixServer.
        /// </summary>
        [ConfigurationProperty("FenterixServer", DefaultValue = "localhost", IsRequired = false)]
        public string Server
        {
            // Falls back to "localhost" when absent, so a missing setting targets the local
            // machine without any error.
            get => (string)this["FenterixServer"];
            set => this["FenterixServer"] = value;
        }

        /// <summary>
        /// Gets or sets DataServicesPort.
        /// </summary>
        [ConfigurationProperty("DataServicesPort", DefaultValue = "42928", IsRequired = false)]
        public string DataServicesPort
        {
            // Ports are held as strings with no validator, so a non-numeric value is accepted when
            // the section is read and handed to callers as written.
            get => (string)this["DataServicesPort"];
            set => this["DataServicesPort"] = value;
        }

        /// <summary>
        /// Gets or sets AppServicesPort.
        /// </summary>
        [ConfigurationProperty("AppServicesPort", DefaultValue = "42927", IsRequired = false)]
        public string AppServicesPort
        {
            get => (string)this["AppServicesPort"];
            set => this["AppServicesPort"] = value;
        }

        /// <summary>
        /// Gets or sets SecuredAppServicesPort.
        /// </summary>
        [ConfigurationProperty("SecuredAppServicesPort", DefaultValue = "42929", IsRequired = false)]
        public string SecuredAppServicesPort
        {
            get => (string)this["SecuredAppServicesPort"];
            set => this["SecuredAppServicesPort"] = value;
        }

        /// <summary>
        /// Gets or sets SecuredDataServicesPort.
        /// </summary>
        [ConfigurationProperty("SecuredDataServicesPort", DefaultValue = "42930", IsRequired = false)]
        public string SecuredDataServicesPort
        {
            get => (string)this["SecuredDataServicesPort"];
            set => this["SecuredDataServicesPort"] = value;
        }

        /// <summary>
        /// Gets or sets HighSecuredAppServicesPort.
        /// </summary>
        [ConfigurationProperty("HighSecuredAppServicesPort", DefaultValue = "42931", IsRequired = false)]
        public string HighSecuredAppServicesPort
        {
            get => (string)this["HighSecuredAppServicesPort"];
            set => this["HighSecuredAppServicesPort"] = value;
        }

        /// <summary>
        /// Gets or sets UrlRoot.
        /// </summary>
        [ConfigurationProperty("UrlRoot", DefaultValue = "evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5", IsRequired = false)]
        public string UrlRoot
        {
            // The root is returned exactly as configured, with no slash added or trimmed at either
            // end.
            get => (string)this["UrlRoot"];
            set => this["UrlRoot"] = value;
        }

        /// <summary>
        /// Gets or sets AppServicesUrlRoot.
        /// </summary>
        [ConfigurationProperty("AppServicesUrlRoot", DefaultValue = "evvovik/gbe/817bb19c-95cb-40f3-9501-b7baa1d35cc5", IsRequired = false)]
        public string AppServicesUrlRoot
        {
            get => (string)this["AppServicesUrlRoot"];
            set => this["AppServicesUrlRoot"] = value;
        }
    }
}

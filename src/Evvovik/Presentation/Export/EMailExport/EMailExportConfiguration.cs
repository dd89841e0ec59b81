/*
 * Holds the e-mail export settings, which are either MAPI or SMTP server, port and credentials,
 * together with the default output profile. The model loads and stores it as station-specific
 * configuration.
 */
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Presentation.Export.Configuration;

namespace Evvovik.Presentation.Export.EMailExport
{
    /// <summary>
    /// Repräsentiert die Konfiguration des Maileversandes
    /// </summary>
    public class EMailExportConfiguration : IVersionableConfiguration
    {
        public bool Mapi { get; set; }
        public string Server { get; set; }
        public string Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public OutputProfile DefaultOutputProfile { get; set; }
        /// <summary>
        /// This is a constant, so every instance reports the same identifier.
        /// </summary>
        public string TypeIdentifier
        {
            get { return "EMailExportConfiguration"; }
        }

        public EMailExportConfiguration() { }
    }
}

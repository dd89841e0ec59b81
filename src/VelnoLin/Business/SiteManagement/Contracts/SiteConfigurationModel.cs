using System;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.SiteManagement.Contracts
{
    /// <summary>
    /// The global site configuration as it is stored: address lines, the format of the site
    /// information, the logo file, the dental chart scheme, the default user and the serial number.
    /// </summary>
    public class SiteConfigurationModel : IVersionableConfiguration
    {
        public string Name { get; set; }

        public string AdditionalInfo { get; set; }

        public string Street { get; set; }

        public string Zip { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string EMail { get; set; }

        public string WebAddress { get; set; }

        public string Format { get; set; }

        public string LogoFilename { get; set; }

        public bool IsFdi { get; set; }

        public bool IsAda { get; set; }

        public Guid? DefaultUserGuid { get; set; }

        public string SerialNumber { get; set; }

        public double FontSizeHeaderRow0 { get; set; }

        public double FontSizeHeaderRow1 { get; set; }

        public double FontSizeHeaderRow2 { get; set; }

        public double FontSizeHeaderRow3 { get; set; }

        /// <summary>
        /// The configuration layer raises its site-configuration event for this identifier.
        /// </summary>
        public string TypeIdentifier => "SiteConfigurationModel";
    }
}

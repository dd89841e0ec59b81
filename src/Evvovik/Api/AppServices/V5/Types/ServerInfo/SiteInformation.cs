using System.Collections.Generic;

namespace Evvovik.Api.AppServices.V5.Types.ServerInfo
{
    /// <summary>
    /// Address and settings of the practice (site); FormattedSiteInfo holds the address as lines.
    /// </summary>
    public class SiteInformation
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

        public IEnumerable<string> FormattedSiteInfo { get; set; }
    }
}

using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Api.Common.V1.CoreServices;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Snapshot of the site configuration, with null text fields turned into empty strings.
    /// </summary>
    internal sealed class SiteInfo : ISiteInfo
    {
        public SiteInfo(ISiteManager siteManager)
        {
            var siteModel = siteManager.LoadConfiguration();

            Name = siteModel.Name ?? string.Empty;
            AdditionalInfo = siteModel.AdditionalInfo ?? string.Empty;
            Street = siteModel.Street ?? string.Empty;
            Zip = siteModel.Zip ?? string.Empty;
            City = siteModel.City ?? string.Empty;
            Country = siteModel.Country ?? string.Empty;
            Phone = siteModel.Phone ?? string.Empty;
            Fax = siteModel.Fax ?? string.Empty;
            EMail = siteModel.EMail ?? string.Empty;
            WebAddress = siteModel.WebAddress ?? string.Empty;
            Format = siteModel.Format ?? string.Empty;
            
            // Each line gets CRLF appended, including the last, so lines "A" and "B" give
            // "A\r\nB\r\n", and no lines give an empty string.
            this.FormattedInfo = siteModel.FormattedSiteInfo.Aggregate(string.Empty, (a, b) => a + b + "\r\n");

            // The logo is not defaulted and may stay null.
            Logo = siteModel.Logo;
        }

        public string Name { get; private set; }
        public string AdditionalInfo { get; private set; }
        public string Street { get; private set; }
        public string Zip { get; private set; }
        public string City { get; private set; }
        public string Country { get; private set; }
        public string Phone { get; private set; }
        public string Fax { get; private set; }
        public string EMail { get; private set; }
        public string WebAddress { get; private set; }
        public string Format { get; private set; }
        public string FormattedInfo { get; private set; }
        public BitmapSource Logo { get; private set; }
}
}

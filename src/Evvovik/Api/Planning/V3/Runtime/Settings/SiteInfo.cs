/*
 * Copies the site configuration loaded once at construction, replacing each null text field with
 * an empty string. The logo is passed through unchanged, without that substitution.
 */
using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V3.Runtime.Settings
{
    public sealed class SiteInfo
    {
        internal SiteInfo(ISiteManager siteManager)
        {
            // LoadConfiguration is called only here, so every property is a snapshot of that
            // single result.
            var it = siteManager.LoadConfiguration();
            Name = it.Name ?? string.Empty;
            AdditionalInfo = it.AdditionalInfo ?? string.Empty;
            Street = it.Street ?? string.Empty;
            Zip = it.Zip ?? string.Empty;
            City = it.City ?? string.Empty;
            Country = it.Country ?? string.Empty;
            Phone = it.Phone ?? string.Empty;
            Fax = it.Fax ?? string.Empty;
            EMail = it.EMail ?? string.Empty;
            WebAddress = it.WebAddress ?? string.Empty;
            Format = it.Format ?? string.Empty;
            // Appends a CRLF after every line, including the last. For example, lines "A" and "B"
            // give "A\r\nB\r\n", and an empty list gives an empty string.
            FormattedInfo = it.FormattedSiteInfo.Aggregate(string.Empty, (a, b) => a + b + "\r\n");
            Logo = it.Logo;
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

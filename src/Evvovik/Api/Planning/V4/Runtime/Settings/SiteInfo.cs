using System.Linq;
using System.Windows.Media.Imaging;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
	/// <summary>
	/// Contains information about the configured site.
	/// </summary>
	public sealed class SiteInfo
	{
		internal SiteInfo(ISiteManager siteManager)
		{
			// The configuration is loaded once; every string field below becomes an empty string
			// when it is null, never null itself.
			ISiteModel siteConfig = siteManager.LoadConfiguration();

			Name = siteConfig.Name ?? string.Empty;
			AdditionalInfo = siteConfig.AdditionalInfo ?? string.Empty;
			Street = siteConfig.Street ?? string.Empty;
			Zip = siteConfig.Zip ?? string.Empty;
			City = siteConfig.City ?? string.Empty;
			Country = siteConfig.Country ?? string.Empty;
			Phone = siteConfig.Phone ?? string.Empty;
			Fax = siteConfig.Fax ?? string.Empty;
			EMail = siteConfig.EMail ?? string.Empty;
			WebAddress = siteConfig.WebAddress ?? string.Empty;
			Format = siteConfig.Format ?? string.Empty;
			// Each line gets a trailing CRLF, so two lines "A","B" give "A\r\nB\r\n"; an empty
			// sequence gives an empty string.
			FormattedInfo = siteConfig.FormattedSiteInfo.Aggregate(string.Empty, (a, b) => a + b + "\r\n");
			// Logo is passed through unchanged and may be null.
			Logo = siteConfig.Logo;
		}

		/// <summary>
		/// Gets the site name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the site additional info.
		/// </summary>
		public string AdditionalInfo { get; private set; }

		/// <summary>
		/// Gets the site street.
		/// </summary>
		public string Street { get; private set; }

		/// <summary>
		/// Gets the site zip.
		/// </summary>
		public string Zip { get; private set; }

		/// <summary>
		/// Gets the site city.
		/// </summary>
		public string City { get; private set; }

		/// <summary>
		/// Gets the site country.
		/// </summary>
		public string Country { get; private set; }

		/// <summary>
		/// Gets the site phone number.
		/// </summary>
		public string Phone { get; private set; }

		/// <summary>
		/// Gets the site fax number.
		/// </summary>
		public string Fax { get; private set; }

		/// <summary>
		/// Gets the site email address.
		/// </summary>
		public string EMail { get; private set; }

		/// <summary>
		/// Gets the site web address.
		/// </summary>
		public string WebAddress { get; private set; }

		/// <summary>
		/// Gets the site header and footer format in RTF.
		/// </summary>
		public string Format { get; private set; }

		/// <summary>
		/// Gets the formatted site info string.
		/// </summary>
		public string FormattedInfo { get; private set; }

		/// <summary>
		/// Gets the site logo.
		/// </summary>
		public BitmapSource Logo { get; private set; }
	}
}

using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V4.Runtime.Settings
{
	/// <summary>
	/// Contains information about the used dental chart.
	/// </summary>
	public sealed class DentalInfo
	{
		/// <summary>
		/// Both flags are read once when constructed; later changes in the site manager are not
		/// reflected here.
		/// </summary>
		internal DentalInfo(ISiteManager siteManager)
		{
			// The two flags are copied independently; this class does not check that exactly one
			// is set.
			IsDentalChartFdi = siteManager.IsDentalChartFDI;
			IsDentalChartAda = siteManager.IsDentalChartADA;
		}

		/// <summary>
		/// Gets whether the FDI dental chart is used.
		/// </summary>
		public bool IsDentalChartFdi { get; private set; }

		/// <summary>
		/// Gets whether the ADA dental chart is used.
		/// </summary>
		public bool IsDentalChartAda { get; private set; }
	}
}

/*
 * Captures the site manager's two dental chart flags once at construction, so later changes to the
 * site configuration are not reflected.
 */
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Api.Planning.V3.Runtime.Settings
{
    public sealed class DentalInfo
    {
        internal DentalInfo(ISiteManager siteManager)
        {
            IsDentalChartFdi = siteManager.IsDentalChartFDI;
            IsDentalChartAda = siteManager.IsDentalChartADA;
        }

        public bool IsDentalChartFdi { get; private set; }

        public bool IsDentalChartAda { get; private set; }
    }
}

using VelnoLin.Business.SiteManagement.Contracts;
using Evvovik.Api.Common.V1.CoreServices;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using IHipaaInfo = Evvovik.Api.Common.V1.CoreServices.IHipaaInfo;

namespace Evvovik.Api.Common.V1.Internal.CoreServices
{
    /// <summary>
    /// Copies the chart flags once at construction, so later site changes are not seen.
    /// </summary>
    internal sealed class DentalInfo : IDentalInfo
    {
        public DentalInfo(ISiteManager siteManager)
        {
            IsDentalChartFdi = siteManager.IsDentalChartFDI;
            IsDentalChartAda = siteManager.IsDentalChartADA;
        }

        public bool IsDentalChartFdi { get; private set; }
        public bool IsDentalChartAda { get; private set; }
    }
}

/*
 * Tells whether a scan model is a viewset scan by checking its media descriptor's logical name
 * with IsViewset.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;

namespace Evvovik.Sidexis.Business.Common.Viewsets
{
    public static class QueryExtensions
    {
        public static bool IsViewsetScan(this IScanModel scan)
        {
            return scan.MediaDescriptor.LogicalName.IsViewset();
        }
    }
}

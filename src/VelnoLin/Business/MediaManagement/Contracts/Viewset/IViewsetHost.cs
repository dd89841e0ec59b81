/*
 * Tells whether the workspace holds the scan of a given viewset.
 */
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
    public interface IViewsetHost
    {
        bool DoesWorkspaceContainViewsetScan(Guid viewsetGuid);
    }
}

/*
 * Validates a virtualization request against the file system. Every destination folder must exist
 * as a directory, and both derived proxy source files must exist.
 */
using System.IO;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class XgVirtualizationRequestExtensions
    {
        public static void Assert(this XgVirtualizationRequest request)
        {
            // Each folder is checked in turn. A null request or folder list is not checked first.
            foreach (var folder in request.DestinationFolders)
            {
                Assertion.IsTrue(Directory.Exists(folder), string.Format("{0} does not exist.", folder));    
            }
            
            // Files are checked only after all folders have passed.
            Assertion.IsTrue(File.Exists(request.SidexisProxyExeSource), string.Format("{0} does not exist.", request.SidexisProxyExeSource));
            Assertion.IsTrue(File.Exists(request.SidexisProxyIniSource), string.Format("{0} does not exist.", request.SidexisProxyIniSource));
        }
    }
}

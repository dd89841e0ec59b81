/*
 * Describes copying the proxy executable and its ini file into several destination folders. Both
 * source paths are derived once, from the proxy folder, in the constructor.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class XgVirtualizationRequest : IActionRequest, IXgVirtualization
    {
        public XgVirtualizationRequest(IList<string> destinationFolders, string sidexisProxyFolder)
        {
            DestinationFolders = destinationFolders;
            SidexisProxyFolder = sidexisProxyFolder;
            // Path.Combine throws if the proxy folder is null. For folder "C:\P" this yields
            // "C:\P\SidexisProxy.exe".
            SidexisProxyExeSource = Path.Combine(SidexisProxyFolder, "SidexisProxy.exe");
            SidexisProxyIniSource = Path.Combine(SidexisProxyFolder, "SidexisProxy.ini");
        }

        public IList<string> DestinationFolders { get; private set; }

        public string SidexisProxyFolder { get; private set; }

        public string SidexisProxyExeSource { get; private set; }

        public string SidexisProxyIniSource { get; private set; }

        public string ToLogMessageInternal()
        {
            string message = string.Empty;

            // Adds one segment per destination folder, each beginning with a space and repeating
            // the proxy folder. An empty list produces an empty string.
            DestinationFolders.ForEach(folder =>
            {
                message += string.Format(" DestinationFolder: {0}, SidexisProxyFolder: {1}", folder, SidexisProxyFolder);
            });

            return message;
        }
    }
}

/*
 * Request that pairs a list of destination folders with one proxy folder. From that folder it
 * derives the paths of an executable and an ini file. All values are exposed through
 * IXgVirtualization, whose formatter builds the log text.
 */
using System.Collections.Generic;
using System.IO;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

namespace VelnoLin.Business.Provisioning.Requests
{
    public class XgVirtualizationRequest : IActionRequest, IXgVirtualization
    {
        private readonly IList<string> destinationFolder;
        private readonly string sidexisProxyFolder;
        private readonly string sidexisSectraExePath;
        private readonly string sidexisSectraIniPath;

        public XgVirtualizationRequest(IList<string> destinationFolders, string sidexisProxyFolder)
        {
            // The caller's list is kept by reference, not copied, so later changes to it show
            // through DestinationFolders.
            this.destinationFolder = destinationFolders;
            this.sidexisProxyFolder = sidexisProxyFolder;
            // Path.Combine appends the fixed exe and ini file names to the folder, so a folder of
            // C:\Proxy yields C:\Proxy\ followed by each name. This line reads the property, which
            // returns the field assigned just above, so the assignment order matters. A null
            // folder makes Path.Combine throw ArgumentNullException.
            this.sidexisSectraExePath = Path.Combine(SidexisProxyFolder, "SidexisProxy.exe");
            this.sidexisSectraIniPath = Path.Combine(SidexisProxyFolder, "SidexisProxy.ini");
        }

        public IList<string> DestinationFolders
        {
            get { return destinationFolder; }
        }

        public string SidexisProxyFolder
        {
            get { return sidexisProxyFolder; }
        }

        public string SidexisProxyExeSource
        {
            get { return sidexisSectraExePath; }
        }

        public string SidexisProxyIniSource
        {
            get { return sidexisSectraIniPath; }
        }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((IXgVirtualization)this);
        }
    }
}

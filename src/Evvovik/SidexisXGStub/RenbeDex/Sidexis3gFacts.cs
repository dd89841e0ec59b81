/*
 * Collects facts about the running program: whether it is a release build, meaning any entry
 * assembly version other than 1.0, plus its directory and its XG subfolder. A marker file in the
 * user's temp folder records that COM registration has been done. Once
 * DisallowFurtherComRegistrations writes that file, IsComRegistrationAllowed stays false until the
 * file is deleted.
 */
using System.IO;
using System.Reflection;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class Sidexis3gFacts
    {
        private readonly string _registrationFilePath = Path.Combine(Path.GetTempPath(), "Sidexis_3G_COM_Registration_Active.txt");
        public Sidexis3gFacts()
        {
            var version = (Assembly.GetEntryAssembly()).GetName().Version;
            IsReleaseVersion = (version.Major != 1 || version.Minor != 0);

            ProgramPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            XgSubsystemPath = Path.Combine(ProgramPath ?? string.Empty, "XG");
        }


        public bool IsReleaseVersion { get; private set; }
        public string ProgramPath { get; private set; }
        public string XgSubsystemPath { get; private set; }
        public bool IsComRegistrationAllowed => !File.Exists(_registrationFilePath);

        public void DisallowFurtherComRegistrations()
        {
            File.WriteAllText(_registrationFilePath, "Sidexis_3G_COM_Registration_Active");
        }
    }
}

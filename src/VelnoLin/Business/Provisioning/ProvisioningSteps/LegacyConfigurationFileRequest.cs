/*
 * Computes the file and folder paths a legacy configuration step needs from two inputs, the pdata
 * path and the install location, plus a fixed folder under the shared application data directory.
 * The constructor normalizes the base folders first and derives every other path from the
 * normalized values, so all paths share one form. Assert then requires the two base folders and
 * the three ini templates to exist. The target ini files, ngmgm.xml and XgRawPath are not checked.
 */
using VelnoLin.Business.Provisioning.Contracts;
using System;
using System.IO;
using System.Linq.Expressions;

using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public static class LegacyConfigurationFileRequestExtensions
    {
        public static void Assert(this LegacyConfigurationFileRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNull(request, () => request.InstallLocation);
            // Directory.Exists returns false for both a null and a missing path, so this IsTrue
            // check rejects either case.
            Assertion.IsTrue(Directory.Exists(request.InstallLocation), $"{request.InstallLocation} does not exist.");
            Assertion.NotNull(request, () => request.PdataPath);
            Assertion.IsTrue(Directory.Exists(request.PdataPath), $"{request.PdataPath} does not exist.");
            Assertion.NotNull(request, () => request.FilePathXabIniTemplate);
            // Only the three template files must exist up front; their target counterparts are not
            // looked for.
            Assertion.IsTrue(File.Exists(request.FilePathXabIniTemplate), $"{request.FilePathXabIniTemplate} does not exist.");
            Assertion.NotNull(request, () => request.FilePathSiFileDBIniTemplate);
            Assertion.IsTrue(File.Exists(request.FilePathSiFileDBIniTemplate), $"{request.FilePathSiFileDBIniTemplate} does not exist.");
            Assertion.NotNull(request, () => request.FilePathSidexisIniTemplate);
            Assertion.IsTrue(File.Exists(request.FilePathSidexisIniTemplate), $"{request.FilePathSidexisIniTemplate} does not exist.");
        }
    }

    public class LegacyConfigurationFileRequest : IActionRequest, IRequest, ILegacyConfigurationFile
    {
        /// <summary>
        /// isProvisioningModeUpdate is only stored; none of the paths computed here depend on it.
        /// </summary>
        public LegacyConfigurationFileRequest(string pdataPath, string installLocation, bool isProvisioningModeUpdate)
        {
            // XGRaw lives under the shared application data folder (for example
            // C:\ProgramData\Evvovik\Sidexis4\XGRaw), not under the install location.
            var xgRawPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Evvovik",
                "Sidexis4",
                "XGRaw");
            // Normalization happens before any Path.Combine, so every derived path builds on the
            // normalized base folders.
            this.XgRawPath = FolderHandler.NormalizeFolderName(xgRawPath);
            this.PdataPath = FolderHandler.NormalizeFolderName(pdataPath);
            this.InstallLocation = FolderHandler.NormalizeFolderName(installLocation);
            // xab.ini sits directly in the pdata folder, while all three templates sit under its
            // Provisioning\ConfigFiles subfolder. For example, if normalization leaves D:\PDATA
            // unchanged, this gives D:\PDATA\xab.ini and
            // D:\PDATA\Provisioning\ConfigFiles\xab.ini.template.
            this.FilePathXabIni = Path.Combine(this.PdataPath, @"xab.ini");
            this.FilePathXabIniTemplate = Path.Combine(this.PdataPath, @"Provisioning\ConfigFiles\xab.ini.template");
            // sifiledb.ini and sidexis.ini go into the XG subfolder of the install location, but
            // their templates come from the pdata tree.
            this.FilePathSiFileDBIni = Path.Combine(this.InstallLocation, @"XG\sifiledb.ini");
            this.FilePathSiFileDBIniTemplate = Path.Combine(this.PdataPath, @"Provisioning\ConfigFiles\sifiledb.ini.template");
            this.FilePathSidexisIni = Path.Combine(this.InstallLocation, @"XG\sidexis.ini");
            this.FilePathSidexisIniTemplate = Path.Combine(this.PdataPath, @"Provisioning\ConfigFiles\sidexis.ini.template");
            // The separate segments combine to InstallLocation\XG\Media\1031\ngmgm.xml; unlike the
            // ini files, this file has no template path.
            this.FilePathNgMgmXml = Path.Combine(this.InstallLocation, @"XG", @"Media", @"1031", @"ngmgm.xml");
            this.IsProvisioningModeUpdate = isProvisioningModeUpdate;
        }

        public string XgRawPath { get; private set; }

        public string PdataPath { get; private set; }

        public string InstallLocation { get; private set; }

        public string FilePathXabIni { get; private set; }

        public string FilePathXabIniTemplate { get; private set; }

        public string FilePathSiFileDBIni { get; private set; }

        public string FilePathSiFileDBIniTemplate { get; private set; }

        public string FilePathSidexisIni { get; private set; }

        public string FilePathSidexisIniTemplate { get; private set; }

        public string FilePathNgMgmXml { get; private set; }

        public bool IsProvisioningModeUpdate { get; }

        public string ToLogMessageInternal()
        {
            // Only the two base paths are logged. The file paths all derive from them, and
            // XgRawPath is fixed.
            return $" PDataPath = '{this.PdataPath}', InstallLocation = '{this.InstallLocation}'";
        }
    }
}

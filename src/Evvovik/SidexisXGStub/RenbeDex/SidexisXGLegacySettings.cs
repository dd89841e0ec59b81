/*
 * Collects legacy product settings from the application configuration. The constructor first sets
 * defaults, then lets TryToComputePropertyApplicationVersion replace the version from the
 * targetVersion section and the installed MSI product. It then copies the LegacyConfiguration
 * section over the rest. PrettyVersion and XgFormatedVersion derive display strings from whatever
 * ApplicationVersion ends up holding, so both depend on the constructor's order of steps.
 */
using VelnoLin.Business.Provisioning.Configuration;
using Evvovik.SidexisXGStub.RenbeDex.Contracts;
using System;
using System.Configuration;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;

namespace Evvovik.SidexisXGStub.RenbeDex
{
    public class SidexisXGLegacySettings : ISidexisXGLegacySettings
    {
        /// <summary>
        /// Precedence, lowest to highest: the values set here, then the targetVersion section or
        /// installed MSI version, then the LegacyConfiguration section. Without that section,
        /// DirectDentalVersion and XGLegacyPath stay null, the LR flags stay false and the wait
        /// values stay 0.
        /// </summary>
        public SidexisXGLegacySettings()
        {
            ApplicationVersion = "4.2.0.0";
            ApplicationName = "SIDEXIS 4";
            ChangeHWStringForPreDataCompleteEvent = true;
            // Runs before the LegacyConfiguration section is read, so a non-empty version from
            // that section always replaces the computed one.
            TryToComputePropertyApplicationVersion();
            var legacyConfig = (LegacyConfigurationSection)ConfigurationManager.GetSection("LegacyConfiguration");

            if (legacyConfig == null)
                return;

            // override computed values if configuration section exists
            if (!string.IsNullOrEmpty(legacyConfig.ApplicationVersion))
            {
                // Only the version is guarded against an empty value. ApplicationName and
                // XGLegacyPath are copied as they stand, so an empty name in the section replaces
                // "SIDEXIS 4".
                ApplicationVersion = legacyConfig.ApplicationVersion;
            }

            XGLegacyPath = legacyConfig.LegacyPdataPath;
            DirectDentalVersion = legacyConfig.DirectDentalVersion;
            ApplicationName = legacyConfig.ApplicationName;
            ChangeHWStringForPreDataCompleteEvent = legacyConfig.ChangeHWStringForPreDataCompleteEvent;
            ApplyLRMarkersAfterAcquisition = legacyConfig.ApplyLRMarkersAfterAcquisition;
            ApplyLRMarkersBeforeExport = legacyConfig.ApplyLRMarkersBeforeExport;
            ApplyLRMarkersToIntraoralAndVideoImages = legacyConfig.ApplyLRMarkersToIntraoralAndVideoImages;
            ApplyLRMarkersToOtherImages = legacyConfig.ApplyLRMarkersToOtherImages;
            WaitSecondsForNeededCommunication = legacyConfig.WaitSecondsForNeededCommunication;
            WaitSecondsForOptionalCommunication = legacyConfig.WaitSecondsForOptionalCommunication;
            LegacyWindowDelay = legacyConfig.LegacyWindowDelay;
        }

        /// <summary>
        /// Uses the installed MSI version only when exactly one product matches the upgrade code.
        /// Any failure, such as a malformed PackageId, keeps the value already set.
        /// </summary>
        private void TryToComputePropertyApplicationVersion()
        {
            try
            {
                // Any exception here, including one from ConfigurationManager itself, is swallowed
                // by the empty catch below.
                var targetVersionSection = (TargetVersionSection) ConfigurationManager.GetSection("targetVersion");
                if (targetVersionSection != null)
                {
                    // get default version from config 
                    ApplicationVersion = targetVersionSection.Version;

                    // try to get actual installed version of msi
                    var packageId = new Guid(targetVersionSection.PackageId);
                    var bWow6432Node = false;
                    // The wow node flag and error text filled in by the call below are never read.
                    var errorString = "";

                    var products = new MsiProductHandler().GetInstalledProductsByUpgradeCode(
                        packageId, out bWow6432Node, out errorString);
                    // With no match or several matches, the Version from the targetVersion section
                    // set above stays in place.
                    if (products != null && products.Count == 1)
                    {
                        ApplicationVersion = products[0].VersionString;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public string XGLegacyPath { get; }
        public string DirectDentalVersion { get; }
        public string ApplicationVersion { get; private set; }
        public string ApplicationName { get; }
        public bool ChangeHWStringForPreDataCompleteEvent { get; }
        public bool ApplyLRMarkersAfterAcquisition { get; }
        public bool ApplyLRMarkersBeforeExport { get; }
        public bool ApplyLRMarkersToIntraoralAndVideoImages { get; }
        public bool ApplyLRMarkersToOtherImages { get; }
        public int WaitSecondsForNeededCommunication { get; }
        public int WaitSecondsForOptionalCommunication { get; }
        public int LegacyWindowDelay { get; }

        public string PrettyVersion
        {
            get
            {
                // RemoveEmptyEntries drops empty segments, so "4..2" splits into two parts, "4"
                // and "2".
                var versionParts = ApplicationVersion.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                // A version with a single part, such as "4", yields an empty string rather than
                // throwing.
                if (versionParts.Length < 2)
                    return string.Empty;

                if (versionParts.Length > 2)
                {
                    return versionParts[2] == "0"
                        ? versionParts[0] + "." + versionParts[1]
                        : versionParts[0] + "." + versionParts[1] + versionParts[2];
                }

                return versionParts[0] + "." + versionParts[1];
            }
        }

        public string XgFormatedVersion
        {
            get
            {
                var versionParts = ApplicationVersion.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
                
                if (versionParts.Length < 2)                
                    return string.Empty;                

                // short.Parse throws on a non-numeric major part or one outside the short range.
                // The parsed value is then widened to int before adding 5.
                int majorVersion = short.Parse(versionParts[0]);
                majorVersion += 5;

                if (versionParts.Length > 2)
                {
                    return versionParts[2] == "0"
                        ? majorVersion + "." + versionParts[1]
                        : majorVersion + "." + versionParts[1] + versionParts[2];
                }

                return majorVersion + "." + versionParts[1];
            }
        }
    }
}

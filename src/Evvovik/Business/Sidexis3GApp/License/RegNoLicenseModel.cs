/*
 * Decides whether a registration number licenses the current installation. DetermineProductType
 * classifies the machine: a non-client REST role is stand-alone, and a client is an update if a
 * SIDEXIS 4 provisioning registry value exists, an upgrade if a SIDEXIS XG version value exists,
 * and otherwise a full version. CheckAccess tests a number against that type, and each type also
 * accepts numbers of the higher tiers. RegistrationRequired and SaveRegistration both redo the
 * classification before checking a number. SaveRegistration stores the number through the
 * configuration only if that check passes.
 */
using Microsoft.Win32;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Business.Sidexis3GApp.Contracts.License;

namespace Evvovik.Business.Sidexis3GApp.License
{
    public class RegNoLicenseModel : IRegNoLicenseModel
    {
        #region Constant registration number algorithm
        /// <summary>
        /// Modulus shared by the three number validators; each product tier expects its own
        /// remainder.
        /// </summary>
        private const long PRIME = 617;
        /// <summary>
        /// Per-tier minimums. Each is higher than the literal lower bound in its validator, so
        /// these set the effective minimum.
        /// </summary>
        private const long THRESHOLD_4_2_FULLVERSION = 4115500000;
        private const long THRESHOLD_4_2_UPGRADE = 4202100000;
        private const long THRESHOLD_4_2_UPDATE = 4300100000;
        /// <summary>
        /// Accepted as a full version number by exact match, even though it is below
        /// THRESHOLD_4_2_FULLVERSION and would fail the range test.
        /// </summary>
        private const long DEV_KEY = 4100004837;
        #endregion

        private readonly IFenterixCategorizedConfiguration _fenterixConfiguration;
        public RegNoLicenseModel(IFenterixCategorizedConfiguration fenterixConfiguration)
        {
            Assertion.NotNull(fenterixConfiguration, () => fenterixConfiguration);
            this._fenterixConfiguration = fenterixConfiguration;
        }

        /// <summary>
        /// Stand-alone passes for any number. Higher tiers cover lower ones: a full version number
        /// grants Update and Upgrade, and an upgrade number grants Update. Any other enum value
        /// falls through to false.
        /// </summary>
        public bool CheckAccess(ProductType productType, long regNoToCheck)
        {
            var hasAccess = false;
            switch (productType)
            {
                case ProductType.StandAlone:
                    hasAccess = true;
                    break;
                case ProductType.Update:
                    hasAccess = IsValidUpdateNumber(regNoToCheck) || IsValidUpgradeNumber(regNoToCheck) || IsValidFullVersionNumber(regNoToCheck);
                    break;
                case ProductType.Upgrade:
                    hasAccess = IsValidUpgradeNumber(regNoToCheck) || IsValidFullVersionNumber(regNoToCheck);
                    break;
                case ProductType.FullVersion:
                    hasAccess = IsValidFullVersionNumber(regNoToCheck);
                    break;
            }
            return hasAccess;
        }

        /// <summary>
        /// Order matters: Update is tested before Upgrade, so a client with both registry entries
        /// counts as Update. A non-client returns before any registry read.
        /// </summary>
        public ProductType DetermineProductType()
        {
            if (!IsNetworkClient())
            {
                return ProductType.StandAlone;
            }

            if (IsUpdate())
            {
                return ProductType.Update;
            }

            if (IsUpgradeFromSidexisXg())
            {
                return ProductType.Upgrade;
            }

            return ProductType.FullVersion;
        }

        public bool RegistrationRequired()
        {
            var registrationInfo = LoadRegistrationInfo();
            var productType = DetermineProductType();
            // A missing record or a number below 1 counts as unregistered, so it is required for
            // every type except stand-alone.
            if (registrationInfo == null || registrationInfo.RegistrationNumber < 1)
            {
                // For stand alone version registration is not required, therefore licensed
                return productType != ProductType.StandAlone;
            }
            // Inverted, so the method returns true when the stored number does not license the
            // detected type.
            var isLicensed = CheckAccess(productType, registrationInfo.RegistrationNumber);
            return !isLicensed;
        }

        public void SaveRegistration(RegistrationInfo registrationInfo)
        {
            Assertion.NotNull(registrationInfo, () => registrationInfo);

            var productType = DetermineProductType();
            // An invalid number makes this return without storing anything and without telling the
            // caller.
            var hasAccess = CheckAccess(productType, registrationInfo.RegistrationNumber);
            if (!hasAccess)
            {
                return;
            }
            _fenterixConfiguration.StoreGlobalConfigurationFor(registrationInfo);
        }

        public RegistrationInfo LoadRegistrationInfo()
        {
            return _fenterixConfiguration.LoadGlobalConfigurationFor<RegistrationInfo>();
        }

        private bool IsNetworkClient()
        {
            return VelnoLin.Tools.Configuration.RestRoleProvider.Role == VelnoLin.Tools.Configuration.Contracts.FenterixRestRole.FenterixRestRoles.Client;
        }

        private bool IsUpgradeFromSidexisXg()
        {
            // Check if clients are from SIDEXIS XG.
            const string regKeyPath = @"SOFTWARE\Evvovik Dental Systems\SIDEXIS XG";
            // Opened read-only. The native path is tried first, then the Wow6432Node path of the
            // 32-bit registry view. Only whether CurrentVersion exists matters, not its value.
            var regKey = Registry.LocalMachine.OpenSubKey(regKeyPath, false);
            if (regKey == null)
            {
                const string alternativeRegKeyPath = @"SOFTWARE\Wow6432Node\Evvovik Dental Systems\SIDEXIS XG";
                regKey = Registry.LocalMachine.OpenSubKey(alternativeRegKeyPath, false);
            }
            return regKey?.GetValue("CurrentVersion") != null;
        }

        private bool IsUpdate()
        {
            // Check if clients are from SIDEXIS 4, if so, then it is at least an update. 
            const string regKeyPath = @"SOFTWARE\Evvovik\SIDEXIS4\Provisioning";
            // Same two-path lookup as IsUpgradeFromSidexisXg. Only whether PreviousProductId
            // exists matters.
            var regKey = Registry.LocalMachine.OpenSubKey(regKeyPath, false);
            if (regKey == null)
            {
                const string alternativeRegKeyPath = @"SOFTWARE\Wow6432Node\Evvovik\SIDEXIS4\Provisioning";
                regKey = Registry.LocalMachine.OpenSubKey(alternativeRegKeyPath, false);
            }
            return regKey?.GetValue("PreviousProductId") != null;
        }

        private bool IsValidUpdateNumber(long regNoToCheck)
        {
            // Valid only from THRESHOLD_4_2_UPDATE up to, but not including, 4400000000, and with
            // the required remainder modulo PRIME. For example, 4300050000 fails because it is
            // below the threshold.
            return regNoToCheck >= 4300004837 &&
                regNoToCheck < 4400000000 &&
                regNoToCheck >= THRESHOLD_4_2_UPDATE &&
                regNoToCheck % PRIME == 416;
        }

        private bool IsValidUpgradeNumber(long regNoToCheck)
        {
            // Valid only from THRESHOLD_4_2_UPGRADE up to, but not including, 4300000000, and with
            // the upgrade remainder modulo PRIME.
            return regNoToCheck >= 4200004837 &&
                regNoToCheck < 4300000000 &&
                regNoToCheck >= THRESHOLD_4_2_UPGRADE &&
                regNoToCheck % PRIME == 74;
        }

        private bool IsValidFullVersionNumber(long regNoToCheck)
        {
            // Accepts DEV_KEY outright. Otherwise the number must lie from
            // THRESHOLD_4_2_FULLVERSION up to, but not including, 4200000000, with the full
            // version remainder.
            return regNoToCheck == DEV_KEY ||
                (regNoToCheck >= DEV_KEY &&
                regNoToCheck < 4200000000 &&
                regNoToCheck >= THRESHOLD_4_2_FULLVERSION &&
                regNoToCheck % PRIME == 349);
        }
    }
}

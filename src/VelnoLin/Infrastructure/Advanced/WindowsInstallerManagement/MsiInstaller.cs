#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Linq;
using WindowsInstaller;

#endregion

namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement
{
    /// <summary>
    /// Instance of the "WindowsInstaller.Installer" class.
    /// <para>Documentation about "WindowsInstaller.Installer":</para>
    /// http://msdn.microsoft.com/en-us/library/aa369429.aspx
    /// </summary>
    internal class MsiInstaller
    {
        private Installer _installer;

        /// <summary>
        ///     Initializes a new instance of the <see cref="MsiInstaller" /> class.
        /// </summary>
        public MsiInstaller()
        {
            this.CreateWindowsInstaller();
        }

        /// <summary>
        ///     List of product code GUIDs for all installed instances on this machine
        /// </summary>
        public IEnumerable<Guid> InstalledProductCodes
        {
            get
            {
                // Product codes are parsed as the loop advances, so a code that is not a valid
                // GUID throws only when the enumeration reaches it, after earlier codes were
                // already yielded.
                foreach (string code in this._installer.Products)
                    yield return new Guid(code);
            }
        }

        /// <summary>
        /// Returns a *new* <see cref="MsiProduct"/> instance populated with all known metadata
        /// gathered from the runtime environment(s).
        /// </summary>
        /// <param name="productCode">The product GUID</param>
        /// <returns></returns>
        public MsiProduct PopulateProductFrom(Guid productCode)
        {
            // The "B" format gives the braced form, e.g. {12345678-1234-1234-1234-123456789ABC},
            // and this string is the key for every property lookup below.
            var productId = productCode.ToString("B");
            var product = new MsiProduct()
            {
                AllowsLeastPrivilegePatching = this.EvaluateAuthorizedLuaApp(productId),
                AssignmentType = this.EvaluateAssignmentType(productId),
                HelpLink = this._installer[productId, "HelpLink"],
                HelpTelephone = this._installer[productId, "HelpTelephone"],
                InstallDate = this.EvaluateInstallDate(productId),
            };

            string installedLanguage;
            // InstalledLanguage is the only lookup guarded here; if it fails, the product gets an
            // empty string, while a failure on any other property propagates out of this method.
            try
            {
                installedLanguage = this._installer[productId, "InstalledLanguage"];
            }
            catch (Exception)
            {
                installedLanguage = string.Empty;
            }

            product.InstalledLanguage = installedLanguage;
            product.InstalledProductName = this._installer[productId, "InstalledProductName"];
            product.InstallLocation = this._installer[productId, "InstallLocation"];
            product.InstallSource = this._installer[productId, "InstallSource"];
            product.InstanceType = this.EvaluateInstanceType(productId);
            product.Language = this._installer[productId, "Language"];
            product.LocalPackage = this._installer[productId, "LocalPackage"];
            product.PackageCode = this._installer[productId, "PackageCode"];
            product.PackageName = this._installer[productId, "PackageName"];
            // ProductCode holds the braced string built above, not the Guid passed in.
            product.ProductCode = productId;
            product.ProductIcon = this._installer[productId, "ProductIcon"];
            product.ProductId = this._installer[productId, "ProductID"];
            product.ProductName = this._installer[productId, "ProductName"];
            product.Publisher = this._installer[productId, "Publisher"];
            product.RegisteredCompany = this._installer[productId, "RegCompany"];
            product.RegisteredOwner = this._installer[productId, "RegOwner"];
            product.Transforms = this._installer[productId, "Transforms"];
            product.Version = this.EvaluateVersion(productId);
            product.VersionMajor = this.EvaluateVersionMajor(productId);
            product.VersionMinor = this.EvaluateVersionMinor(productId);
            product.VersionString = this._installer[productId, "VersionString"];
            product.UrlInfoAbout = this._installer[productId, "URLInfoAbout"];
            product.UrlUpdateInfo = this._installer[productId, "URLUpdateInfo"];

            return product;
        }

        /// <summary>
        /// Attempts to interface with the native Windows Installer API (accessible on all modern and supported Windows platforms).
        /// <para>Available native methods can be enumerated from MSDN:</para>
        /// http://msdn.microsoft.com/en-us/library/aa369029.aspx
        /// </summary>
        private void CreateWindowsInstaller()
        {
            const string windowsInstallerTypeName = "WindowsInstaller.Installer";
            try
            {
                Type installerType = Type.GetTypeFromProgID(windowsInstallerTypeName);
                if (installerType == null)
                    throw new InvalidOperationException("Unable to get type from ProgId 'WindowsInstaller.Installer'.");

                // This cast can throw if the created COM object does not provide the Installer
                // interface; the catch below wraps that failure like the others.
                this._installer = (Installer)Activator.CreateInstance(installerType);
            }
            catch (Exception e)
            {
                // Every failure, including the missing ProgId case thrown just above, is rewrapped
                // so callers see one exception type with the original as inner exception.
                throw new InvalidOperationException(string.Format("Unable to create an instance of {0}.", windowsInstallerTypeName), e);
            }
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI AuthorizedLUAApp property.
        /// </summary>
        /// <returns>False if the metadata is not found, or a null value if it is found and cannot be evaluated.</returns>
        private bool? EvaluateAuthorizedLuaApp(string productCode)
        {
            var metadataValue = this._installer[productCode, "AuthorizedLUAApp"];
            // Missing or empty metadata counts as false, but a value other than 0 or 1 yields
            // null, so null means unreadable rather than absent.
            if (string.IsNullOrEmpty(metadataValue)) return false;

            int typedValue;
            if (int.TryParse(metadataValue, out typedValue))
            {
                if (typedValue == 0) return false;
                if (typedValue == 1) return true;
            }

            return null;
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI AssignmentType property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>A null value if the metadata is not found, or if it is found and cannot be evaluated.</returns>
        private MsiAssignmentType? EvaluateAssignmentType(string productCode)
        {
            var metadataValue = this._installer[productCode, "AssignmentType"];
            if (string.IsNullOrEmpty(metadataValue)) return null;

            int typedValue;
            if (int.TryParse(metadataValue, out typedValue))
            {
                if (typedValue == 0) return MsiAssignmentType.PerUser;
                if (typedValue == 1) return MsiAssignmentType.PerMachine;
            }

            return null;
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI InstallDate property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>A null value if the metadata is not found, or if it is found and cannot be evaluated.</returns>
        private DateTime? EvaluateInstallDate(string productCode)
        {
            var metadataValue = this._installer[productCode, "InstallDate"];

            if (string.IsNullOrEmpty(metadataValue)) return null;
            // Only exactly eight characters are parsed, as YYYYMMDD; e.g. "20190315" gives year
            // 2019, month 3, day 15.
            if (metadataValue.Length != 8) return null; // YYYYMMDD

            int year;
            if (!int.TryParse(metadataValue.Substring(0, 4), out year)) return null;

            int month;
            if (!int.TryParse(metadataValue.Substring(4, 2), out month)) return null;

            int day;
            if (!int.TryParse(metadataValue.Substring(6, 2), out day)) return null;

            // The parts are only checked to be integers, so an out-of-range month or day such as
            // "20191345" makes the DateTime constructor throw instead of returning null.
            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI InstanceType property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>Normal if the metadata is not found, or a null value if it is found and cannot be evaluated.</returns>
        private MsiInstanceType? EvaluateInstanceType(string productCode)
        {
            var metadataValue = this._installer[productCode, "InstanceType"];
            // Absent metadata means Normal here, unlike AssignmentType, where absence gives null.
            if (string.IsNullOrEmpty(metadataValue)) return MsiInstanceType.Normal;

            int typedValue;
            if (int.TryParse(metadataValue, out typedValue))
            {
                if (typedValue == 0) return MsiInstanceType.Normal;
                if (typedValue == 1) return MsiInstanceType.MultipleInstances;
            }

            return null;
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI Version property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>A null value if the metadata is not found, or if it is found and cannot be evaluated.</returns>
        private string EvaluateVersion(string productCode)
        {
            long typedValue;
            // The packed value splits as major = v / 16777216, minor = (v / 65536) % 256, build =
            // v % 65536; e.g. 16908291 gives "1.2.3". A missing or non-numeric value fails
            // TryParse and gives null.
            return long.TryParse(this._installer[productCode, "Version"], out typedValue)
                       ? string.Format("{0}.{1}.{2}",
                           (typedValue / 65536L / 256L),
                           (typedValue / 65536L % 256L),
                           (typedValue % 65536L))
                       : null;
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI VersionMajor property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>A null value if the metadata is not found, or if it is found and cannot be evaluated.</returns>
        private int? EvaluateVersionMajor(string productCode)
        {
            int typedValue;
            // TryParse fails on null or empty input, so absent metadata gives null without
            // throwing.
            return int.TryParse(this._installer[productCode, "VersionMajor"], out typedValue) ? new int?(typedValue) : null;
        }

        /// <summary>
        /// Evaluates the value of the underlying MSI VersionMinor property.
        /// </summary>
        /// <param name="productCode">The product code.</param>
        /// <returns>A null value if the metadata is not found, or if it is found and cannot be evaluated.</returns>
        private int? EvaluateVersionMinor(string productCode)
        {
            int typedValue;
            return int.TryParse(this._installer[productCode, "VersionMinor"], out typedValue) ? new int?(typedValue) : null;
        }
    }
}

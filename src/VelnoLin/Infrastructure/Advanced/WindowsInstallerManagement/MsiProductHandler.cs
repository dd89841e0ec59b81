/*
 * Lists installed Windows Installer products, either every product the MsiInstaller reports or
 * only those registered under one upgrade code. The upgrade-code path packs the GUID into a
 * registry key name, reads that key's value names from HKLM, unpacks each name back into a product
 * code, and then resolves each code against the installer's product list. Failures in that path
 * come back as a null result plus an error message instead of an exception. Every method works
 * through the one MsiInstaller instance created in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using VelnoLin.Infrastructure.Core.WindowsRegistry;

namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement
{
    public class MsiProductHandler
    {
        #region Construction

        private readonly MsiInstaller _installer;
        
        /// <summary>
        /// Each handler creates and keeps its own MsiInstaller, which all lookups share.
        /// </summary>
        public MsiProductHandler()
        {
            _installer = new MsiInstaller();
        }

        #endregion //Construction

        #region Methods

        /// <summary>
        /// Get the list of currently installed products.
        /// </summary>
        /// <returns>A list of installed products.</returns>
        public List<MsiProduct> GetInstalledProducts()
        {
            // Builds one product for every installed code. There is no try/catch here, so
            // installer exceptions reach the caller, unlike in the upgrade-code lookup.
            return _installer.InstalledProductCodes
                .Select(productCode => _installer.PopulateProductFrom(productCode)).ToList();
        }

        /// <summary>
        /// Returns null on any failure. When errorMessage is null or empty and upgradeCodeNotFound
        /// is true, the upgrade code simply has no registry key. Otherwise the message says which
        /// step failed.
        /// </summary>
        public List<MsiProduct> GetInstalledProductsByUpgradeCode(Guid upgradeCode, out bool upgradeCodeNotFound, out string errorMessage)
        {
            // Assigned before the try so the out parameter has a value on every return path,
            // including the early empty-GUID exit and the catch.
            upgradeCodeNotFound = false;

            try
            {
                if (upgradeCode == Guid.Empty)
                {
                    errorMessage = "Upgrade code must not be the empty GUID.";

                    return null;
                }

                // Reverse engineer the registry key from the upgrade code GUID
                var upgradeCodeRegistryKey = MsiRegistryKeyConverter.ConvertFromGuid(upgradeCode, out errorMessage);

                // Errored during conversion
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = $"Converting upgrade code '{upgradeCode}' to registry key failed. {errorMessage}";

                    return null;
                }

                // The 64-bit view is fixed, so even a 32-bit process reads the native Installer
                // key and not its redirected copy.
                const RegistryView installerRegistryView = RegistryView.Registry64;

                // Get the list of values in the registry key. This will contain the product code (GUID).
                var productCodes = RegistryHandler.QueryValueNames(RegistryHive.LocalMachine,
                    installerRegistryView,
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes\{upgradeCodeRegistryKey}",
                    out upgradeCodeNotFound, out errorMessage);

                // Errored during registry key reading
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage =
                        $"Finding registry key '{upgradeCodeRegistryKey}' derived from upgrade code '{upgradeCode}' failed. {errorMessage}";

                    return null;
                }

                // Associated upgrade code not found.
                if (upgradeCodeNotFound) return null;

                // Convert the registry key's value to a GUID.
                var installedProductCodes = new List<Guid>();

                // Each value name must convert. One malformed name fails the whole call and
                // discards the codes already converted.
                foreach (var productCode in productCodes)
                {
                    var installedProductCode = MsiRegistryKeyConverter.ConvertToGuid(productCode,
                        out errorMessage);

                    // Errored during conversion
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage =
                            $"Converting registry value '{productCode}' to product code failed. Upgrade code: '{upgradeCode}'. {errorMessage}";

                        return null;
                    }

                    installedProductCodes.Add(installedProductCode);
                }

                // Reached when the key exists but holds no values. This is an error, unlike a
                // missing key, which is reported by the flag.
                if (installedProductCodes.Count == 0)
                {
                    errorMessage = $"Unable to find any product codes associated with upgrade code: '{upgradeCode}'.";

                    return null;
                }

                var installedProducts = new List<MsiProduct>();

                // Retrieve the product details for the installed product codes..
                foreach (var installedProductCode in installedProductCodes)
                {
                    // Products are resolved one at a time. The first failure returns null, so the
                    // caller never receives a partial list.
                    MsiProduct installedProduct =
                        GetProductDetails(installedProductCode,
                            out errorMessage);

                    // Errored during retrieval
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage =
                            $"Retrieving product details failed. Product code: '{installedProductCode}'. Upgrade code: '{upgradeCode}'. {errorMessage}";

                        return null;
                    }

                    installedProducts.Add(installedProduct);
                }

                return installedProducts;
            }
            catch (Exception ex)
            {
                // Turns any unexpected exception into the null-plus-message result.
                // upgradeCodeNotFound keeps whatever value it held before the exception.
                errorMessage = $"{ex.GetType().FullName} on getting installed products by upgrade code '{upgradeCode}'. {ex.Message}";

                return null;
            }
        }

        /// <summary>
        /// Finds the installed code equal to productCode and populates only the first match.
        /// Returns null with a message when nothing matches or the installer throws.
        /// </summary>
        private MsiProduct GetProductDetails(Guid productCode, out string errorMessage)
        {
            try
            {
                using (var productEnumerator = _installer.InstalledProductCodes
                    .Where(installedProductCode => installedProductCode == productCode).GetEnumerator())
                {
                    while (productEnumerator.MoveNext())
                    {
                        productCode = productEnumerator.Current;
                        // Cleared on success because the caller treats an empty message as
                        // success.
                        errorMessage = string.Empty;

                        return _installer.PopulateProductFrom(productCode);
                    }
                }

                // No issue, but not found
                errorMessage = $"Unable to find details of installed product for product code '{productCode}'.";
            }
            catch (COMException comEx)
            {
                // COM failures from the installer get their own message, which includes the
                // HResult alongside the text.
                errorMessage = $"{comEx.GetType().FullName} on retrieving details of installed product for product code '{productCode}'. HResult: '{comEx.HResult}'. Msg: '{comEx.Message}'.";
            }
            catch (Exception ex)
            {
                errorMessage = $"{ex.GetType().FullName} on retrieving details of installed product for product code '{productCode}'. {ex.Message}";
            }

            return null;
        }

        #endregion //Methods
    }
}

/*
 * Runs COM registration batch files and grants a user launch and access rights on a COM
 * application. ExecuteBatch starts the batch without a window, waits for it to exit, and turns any
 * standard error output or positive exit code into a ProvisioningException.
 * GrantStartActivationAndAccessPrivileges first creates and names the AppID key, then points the
 * CLSID's AppID value at it, and last runs a PowerShell script that adds an access entry for the
 * user through WMI. Each step throws on failure, so a later step runs only after the earlier ones
 * succeed.
 */
using System;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.PowerShell;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Infrastructure.Core.WindowsRegistry;

namespace VelnoLin.Business.Provisioning.Operations
{
    /// <summary>
    /// Handles COM-related operations.
    /// </summary>
    public abstract class ComOperations
    {
        /// <summary>
        /// Executes the specified batch file with the given parameters.
        /// </summary>
        /// <param name="request">COM-related provisioning description</param>
        internal static void ExecuteBatch(IComBatchExecutionOperation request)
        {
            // Exit code that gets its own insufficient-rights message instead of the generic
            // failure text.
            const int batchFileExecutedWithoutElevatedPrivilegesExitCode = 5;
            string standardError;

            var exitCode = ProcessHandler.StartProcessAndWait(request.BatchFile, request.Arguments,
                request.WorkingDirectory, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.WaitForExit, out standardError);

            int? nullableExitCode = exitCode;

            // Either condition alone fails the batch, so exit code 0 with text on standard error
            // still throws and reports '0'; a negative exit code with empty standard error passes
            // as success.
            if (!string.IsNullOrEmpty(standardError) || nullableExitCode > 0)
            {
                if (nullableExitCode == batchFileExecutedWithoutElevatedPrivilegesExitCode)
                {
                    throw new ProvisioningException($"Insufficient user rights for COM registration. {standardError}");
                }

                throw new ProvisioningException($"Executing batch failed: '{exitCode}'. {standardError}");
            }
        }

        /// <summary>
        /// Grants all start, activation and access privileges for a COM application to a user
        /// </summary>
        /// <param name="request">COM-related provisioning description</param>
        internal static void GrantStartActivationAndAccessPrivileges(IComPrivilegesOperation request)
        {
            // Registry and WMI both get the identifier upper-cased and in braces, e.g.
            // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes {3F2504E0-4F89-11D3-9A0C-0305E82C3301}.
            var comApplicationIdFormatted = "{" + request.ComApplicationId.ToString().ToUpper() + "}";
            var user = request.ComApplicationUser;

            var appPropertiesPath = $@"AppID\{comApplicationIdFormatted}";
            var comApplicationName = request.ComApplicationName;

            string error;

            // The same hive and 64-bit view are used for creating, verifying and writing, so every
            // step sees the same keys.
            const RegistryView registryView = RegistryView.Registry64;
            const RegistryHive registryHive = RegistryHive.ClassesRoot;

            RegistryHandler.CreateKey(registryHive, registryView, appPropertiesPath, out error);

            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new ProvisioningException($@"Registry key {appPropertiesPath} could not be created: {error}");
            }

            const string CreatedKeyVariableName = "subkey";

            // Since CreateKey has no return value in case of failure (only error string), verify creation manually.
            try
            {
                using (var rs = RegistryKey.OpenBaseKey(registryHive, registryView))
                using (var subKey = rs.OpenSubKey(appPropertiesPath, true))
                {
                    // A missing key makes the assertion throw, which the catch below wraps with
                    // the key path.
                    Assertion.NotNull(subKey, CreatedKeyVariableName);    // Consider it as created

                    // A null name writes the key's default value, which holds the application
                    // name.
                    subKey.SetValue(null, comApplicationName);
                }
            }
            catch (Exception exc)
            {
                throw new ProvisioningException($@"Registry key {appPropertiesPath} for value {comApplicationName} could not be written: {exc.Message}", exc);
            }

            var comApplicationIdentifier = $@"CLSID\{comApplicationIdFormatted}\AppID";
            var comApplicationIdentifierValue = comApplicationIdFormatted;

            // create registry value even if exists from previous provisioning
            RegistryHandler.WriteStringValue(registryHive, registryView, comApplicationIdentifier, comApplicationIdentifierValue, out var registryKeyOfApplicationIdentifierDoesNotExist, out error);

            if (!string.IsNullOrWhiteSpace(error))
            {
                throw new ProvisioningException($@"Registry value {comApplicationIdentifier} and content {comApplicationIdentifierValue} could not be created: {error}");
            }

            // WriteStringValue reports a missing CLSID key through this flag, not the error
            // string, so the CLSID key must already exist before privileges are granted.
            if (registryKeyOfApplicationIdentifierDoesNotExist)
            {
                throw new ProvisioningException($@"Registry key"
                                                + $@" to path {comApplicationIdentifier} does not exist.");
            }

            // {0} and {1} are string.Format placeholders, so any literal brace added to this
            // script would need doubling. The same ACE is appended to both the launch and the
            // access DACL.
            const string PowershellScriptTemplate = @"
                    $app = get-wmiobject -query ('SELECT * FROM Win32_DCOMApplicationSetting WHERE AppId = ""{0}""') -enableallprivileges
                    $trustee = ([wmiclass] 'Win32_Trustee').CreateInstance()
                    $trustee.Name = ""{1}""

                    $ace = ([wmiclass] 'Win32_ACE').CreateInstance()
                    $ace.AccessMask = 11
                    $ace.AceFlags = 0
                    $ace.AceType = 0
                    $ace.Trustee = $trustee

                    $sdRes = $app.GetLaunchSecurityDescriptor()
                    $sd = $sdRes.Descriptor
                    [System.Management.ManagementBaseObject[]] $newDACL = $sd.DACL + @($ace)
                    $sd.DACL = $newDACL
                    $app.SetLaunchSecurityDescriptor($sd)

                    $adRes = $app.GetAccessSecurityDescriptor()
                    $ad = $adRes.Descriptor
                    [System.Management.ManagementBaseObject[]] $newDACL = $ad.DACL + @($ace)
                    $ad.DACL = $newDACL
                    $app.SetAccessSecurityDescriptor($ad)";

            // Backticks are escaped first so the backticks added by the later replacements are not
            // doubled; $, straight quotes and typographic quotes are then escaped so the name
            // stays literal inside the double-quoted "{1}". A null user stays null and formats as
            // an empty name.
            var escapedUser = user?.Replace("`", "``").Replace("$", "`$").Replace("\"", "`\"")
                .Replace("\u201C", "`\u201C").Replace("\u201D", "`\u201D").Replace("\u201E", "`\u201E");

            var powershellScript = string.Format(PowershellScriptTemplate, comApplicationIdFormatted, escapedUser);

            using (var powerShell = new PowerShellHandler())
            {
                try
                {
                    powerShell.ExecuteCommand(powershellScript);
                }
                catch (Exception exc)
                {
                    // The message shows the unescaped user name, and the PowerShell exception is
                    // kept as the inner exception.
                    throw new ProvisioningException($@"Applying COM privileges for app-id {comApplicationIdFormatted} and user {user} failed.", exc);
                }
            }
        }
    }
}

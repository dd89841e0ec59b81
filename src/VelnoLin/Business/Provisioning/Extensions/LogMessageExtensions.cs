/*
 * Extension methods that turn provisioning requests, transition-step settings and hint collections
 * into one-line or multi-line text for log output. Each overload reads the public members of one
 * request type and formats them as labelled fields; several overloads call each other or
 * `ToLogMessage` on nested descriptors. Passwords are never read: fixed asterisks are written in
 * their place. The methods keep no state and need no particular call order. A group of hint
 * helpers at the end filters hint messages by category or groups them by category.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.TransitionSteps;
using VelnoLin.Infrastructure.Advanced.FirewallManagement;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;
 
// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class LogMessageExtensions
    {
        /// <summary>
        /// Builds one segment per reservation info through the `UrlReservationInfo` overload below
        /// and ends each segment with ";", so the result also ends with ";". An empty
        /// `UrlReservationInfos` gives an empty string.
        /// </summary>
        public static string ToLogMessageInternal(this IUrlReservation urlReservation)
        {

            var s = new StringBuilder();

            foreach (var urlReservationInfo in urlReservation.UrlReservationInfos)
            {
                s.Append(urlReservationInfo.ToLogMessageInternal() + ";");
            }

            return s.ToString();
        }

        public static string ToLogMessageInternal(this UrlReservationInfo ulrReservationInfo)
        {
            return $"URL: '{ulrReservationInfo.Url}'. User: '{ulrReservationInfo.User}'.";
        }

        /// <summary>
        /// Only the user name is read from the creation info; the password field is a constant
        /// mask, so the real password never reaches the log.
        /// </summary>
        public static string ToLogMessageInternal(this IWindowsUserCreationInfo windowsUserCreationInfo)
        {
            return "User name: '" + windowsUserCreationInfo.Username + "'. Password: '*****'.";
        }

        public static string ToLogMessageInternal(this IAdjustFirewallRules adjustFirewallRules)
        {
            // Keeps a null descriptor list apart from an empty one in the log: null gives "null.",
            // zero entries give "none.", and anything else is joined with ", " using each
            // descriptor's `ToString`.
            if (adjustFirewallRules.PortRuleDescriptors == null)
            {
                return "Port rule descriptors: null.";
            }

            return adjustFirewallRules.PortRuleDescriptors.Count == 0
                ? "Port rule descriptors: none."
                : "Port rule descriptors: " + string.Join(", ", adjustFirewallRules.PortRuleDescriptors);
        }

        public static string ToLogMessageInternal(this ILocalSqlServerInstanceTcpPortAdjustment localSqlServerInstanceTcpPortAdjustment)
        {
            // Fields are appended in a fixed order. Each field but the last ends with " ," and the
            // timeout field closes the message with no trailing separator.
            return new StringBuilder().Append("SqlServerName: '" + localSqlServerInstanceTcpPortAdjustment.SqlServerName + "' ,")
                .Append("SqlServerInstanceName: '" + localSqlServerInstanceTcpPortAdjustment.SqlServerInstanceName + "' ,")
                .Append("SqlServerTcpPort" + $": '{localSqlServerInstanceTcpPortAdjustment.SqlServerTcpPort}' ,")
                .Append("RestartSqlServerInstanceTimeoutInSeconds" + $": '{localSqlServerInstanceTcpPortAdjustment.RestartSqlServerInstanceTimeoutInSeconds}'").ToString();
        }

        public static string ToLogMessageInternal(this ISqlServerLoginAdjustment sqlServerLoginAdjustment)
        {
            // The master descriptor is formatted by its own `ToLogMessage`. The account list goes
            // through the `IEnumerable<SqlServerAccount>` overload below, so account passwords are
            // masked there too.
            return "Master database descriptor: " + sqlServerLoginAdjustment.MasterDatabaseDescriptor.ToLogMessage() +
                   " DefaultDatabaseOwner: " + sqlServerLoginAdjustment.DefaultDatabaseOwner +
                   " SqlServerAccounts: '" + sqlServerLoginAdjustment.ReCreateSqlServerAccounts.ToLogMessageInternal() + "'.";
        }

        public static string ToLogMessageInternal(this IEnumerable<SqlServerAccount> sqlServerAccounts)
        {
            // Each account becomes one entry through the single-account overload, and entries are
            // joined with ";". An empty sequence gives an empty string, which is logged as ''.
            return string.Join(";", sqlServerAccounts.Select(account => account.ToLogMessageInternal()));
        }

        public static string ToLogMessageInternal(this SqlServerAccount sqlServerAccount)
        {
            // Logs the account type and login name; the password is always the literal `***` and
            // is never taken from the account.
            return $"SqlServerAccountType={sqlServerAccount.SqlServerAccountType}, UserName={sqlServerAccount.LoginName}, Password='***'";
        }

        public static string ToLogMessageInternal(this IComBatchExecutionOperation comRegistration)
        {
            // Both `IComBatchExecutionOperation` and `ISidexisXgComUnregistration` log the batch
            // file and working directory. This one adds the arguments with no space after the
            // preceding period.
            return "Batch file: '" + comRegistration.BatchFile
                                                              + $"'. Working directory: '{comRegistration.WorkingDirectory}'." +
                                                              $"Arguments: {comRegistration.Arguments}";
        }

        public static string ToLogMessageInternal(this ISidexisXgComUnregistration comUnregistration)
        {
            return "Batch file: '" + comUnregistration.BatchFile
                                                              + $"'. Working directory: '{comUnregistration.WorkingDirectory}'. Install location XG: '{comUnregistration.InstallLocationXg}'.";
        }

        public static string ToLogMessageInternal(this IModifyXmlConfigurationFiles modifyXmlConfigurationFiles)
        {
            return $"ConfigFileDescriptors: {modifyXmlConfigurationFiles.ConfigFileDescriptors}";
        }

        public static string ToLogMessageInternal(this ISetupDatabase setupDatabase)
        {
            return $"{setupDatabase.MasterDatabaseDescriptor}. Database: {setupDatabase.DatabaseOwnerLoginName}";
        }

        public static string ToLogMessageInternal(this IDatabaseBackup databaseBackup)
        {
            // Database descriptors and file locations are formatted by their own `ToLogMessage`
            // methods. Only the backup name is written directly here.
            return $"{databaseBackup.MasterDatabaseDescriptor.ToLogMessage()}. Source database descriptor: {databaseBackup.SourceDatabaseDescriptor.ToLogMessage()}. Backup database name: '{databaseBackup.BackupDatabaseName}'. Source location: '{databaseBackup.SourceLocation.ToLogMessage()}'. Target location: '{databaseBackup.TargetLocation.ToLogMessage()}'";
        }

        public static string ToLogMessageInternal(this IDatabaseRestore databaseRestore)
        {
            // Same layout as the backup overload, but it logs the restore database name in place
            // of the backup name.
            return $"{databaseRestore.MasterDatabaseDescriptor.ToLogMessage()}. Source database descriptor: {databaseRestore.SourceDatabaseDescriptor.ToLogMessage()}. Restore database name: '{databaseRestore.RestoreDatabaseName}'. Source location: '{databaseRestore.SourceLocation.ToLogMessage()}'. Target location: '{databaseRestore.TargetLocation.ToLogMessage()}'";
        }

        public static string ToLogMessageInternal(this ISqlServerUserRoleCheck request)
        {
            return $"Source master database descriptor: {request.MasterDatabaseDescriptor.ToLogMessage()}. User name: '{request.UserName}'. " +
                   $"Expected sql server role: {request.ExpectedSqlServerRole}.";
        }

        public static string ToLogMessageInternal(this IDeployViewerSetup request)
        {
            return $"Destination directory: '{request.DestinationDirectory}'. Source directory: '{request.SourceDirectory}'.";
        }

        public static string ToLogMessageInternal(this IFileAndFolderPermission permission)
        { 
            return string.Join(Environment.NewLine,
                string.Join(",", permission.FolderCredentialDescriptors.Select(descriptor => $"Folder credential descriptor: {descriptor} ")),
                Environment.NewLine,
                string.Join(",", permission.FolderCredentialDescriptors.Select(descriptor => $"File credential descriptor: {descriptor} ")));
        }

        public static string ToLogMessageInternal(this IHibernateConfiguration request)
        {
            return $"ConfigFile: {request.ConfigFile}, DatabaseDescriptor: {request.DatabaseDescriptor}";
        }

        public static string ToLogMessageInternal(this IInstallCertificate request)
        {
            // Null `SslPorts` are replaced by an empty array, so the ports part then shows as ''.
            // With ports 443 and 8443 it reads "Ports: '443,8443'".
            return "Certificate assembly: '" + request.CertificateAssembly
                                             + "'. Certificate resource: '" + request.CertificateResource
                                             + "'. Ports: '" + string.Join(",", request?.SslPorts ?? new int[0])
                                             + "'. Certificate thumbprint: '" + request.CertificateThumbPrint + "'.";
        }

        public static string ToLogMessageInternal(this IImportDemoData request)
        {
            return "SIDEXIS executable: '" + request.SidexisExe + $"'. Demo data folder: {request.DemoDataFolder}";
        }

        public static string ToLogMessageInternal(this ILegacyConfigurationFile request)
        {
            return " PDataPath = '" + request.PdataPath + $"', InstallLocation = '{request.InstallLocation}'";
        }

        public static string ToLogMessageInternal(this ISetupMediaShareCommand command)
        {
            // The 5 passed to `StringBuilder` is only a starting capacity; the builder grows as
            // the parts are appended.
            var sb = new StringBuilder(5);
            sb.Append($"Impersonation User Credentials: '{command.ImpersonationUserCredentials}'.");
            // The public share is formatted by the `SetupMediaShareItem` overload below. The
            // secure share uses `?.`, so when it is null the concatenation inserts nothing and the
            // log shows ''.
            sb.Append("Media Share: '" + command.SetupMediaShareInfo.ToLogMessageInternal() + "'.; ");
            sb.Append("Secure Media share info: '" + command.SetupSecureMediaShareInfo?.ToLogMessageInternal() + "'.; ");
            // `string.Join` needs a non-null list here; an empty list gives ''.
            sb.Append("SecureShareMandatoryFolderList: '" + string.Join(",", command.SecureShareMandatoryFolderList) + "'.; ");
            sb.Append($"ShareCheckTimeOutInMs: '{command.ShareCheckTimeOutInMs}'.");
            return sb.ToString();
        }

        public static string ToLogMessageInternal(this SetupMediaShareItem shareItem)
        {
            // A null `MediaShare` is written as "Media share is null." so the remaining NTFS,
            // network-share and description parts still appear after it.
            return new StringBuilder(5).Append((shareItem.MediaShare?.ToLogMessageInternal() ?? "Media share is null.") + " ")
                .Append("NTFS credential descriptor: '" + shareItem.MediaShareNtfsCredentialDescriptors.ToSeparatedString(";") + "'. ")
                .Append("Network share credential descriptor: '" + shareItem.MediaShareNetShareCredentialDescriptors.ToSeparatedString(";") + "'.")
                .Append("ShareDescription: '" + shareItem.ShareDescription + "'").ToString();
        }

        public static string ToLogMessageInternal(this IMediaShareValidation request)
        {
            var sb = new StringBuilder();
            // Each part calls the matching `ToLogMessageInternal` overload for its type, and the
            // parts are chained with "; " so the three sections stay apart in one line.
            sb.Append("Media Share: '" + request.MediaShare.ToLogMessageInternal() + "'.");
            sb.Append("; Secure Media share: '" + request.SecureMediaShare.ToLogMessageInternal() + "'.");
            sb.Append("; Folder validation info: '" + request.MediaShareFolderValidationInfo.ToLogMessageInternal() + "'.");
            return sb.ToString();
        }

        public static string ToLogMessageInternal(this IDatabaseServerValidation request)
        {
            return $"Master database descriptor: '{request.MasterDatabaseDescriptor}'. " +
                   $"Desired sql server port: '{request.DesiredSqlServerPort}'. " +
                   $"User account list: '{string.Join(";", request.UserAccountList ?? new List<string>())}'. " +
                   $"Package id: '{request.PackageId}'. " +
                   $"Version id: '{request.VersionId}'. " +
                   $"Provisioning mode is first installation: '{request.ProvisioningModeIsFirstInstall}'. " +
                   $"Server provisioning job id: '{request.ServerJobId}'.";
        }

        public static string ToLogMessageInternal(this IOdbcDatasource request)
        {
            return "Odbc Datasource, Description: " + request.Description +
                   ", ServerUri: " + request.ServerUri +
                   ", Database: " + request.Database;
        }

        public static string ToLogMessageInternal(this IPersistJobData request)
        {
            return $"Data services root URL: '{request.DataServicesRootUrl}'. Package id: '{request.PackageId}'. Version id: '{request.VersionId}'.";
        }

        public static string ToLogMessageInternal(this PersistMigrationStatusRequest request)
        {
            return $"Data services root URL: '{request.DataServicesRootUrl}'. " +
                   $"Read URL from configuration: '{request.ReadUrlFromConfiguration}'. " +
                   $"Package id: '{request.PackageId}'. Version id: '{request.VersionId}'. " +
                   $"Migration status: '{request.MigrationStatus}'.";
        }

        public static string ToLogMessageInternal(this IPopulateDatabase request)
        {
            // Produces a multi-line message: a header, both descriptors, the script and instance
            // line, then the target version and each supported version on separate lines.
            var s = new StringBuilder();
            s.AppendLine("Populate database request:");
            s.AppendLine(request.MasterDatabaseDescriptor.ToString());
            s.AppendLine(request.TargetDatabaseDescriptor.ToString());
            s.AppendLine("Script file path: '" + request.ScriptFilePath + "'. SQL Server instance: '" + request.FullyQualifiedInstanceName + "'. Database: '" + request.Database + "'.");

            // A missing target version is logged as "Null." so the version block is not left
            // empty.
            if (request.TargetVersion == null)
            {
                s.AppendLine("Target version: Null.");
            }
            else
            {
                s.AppendLine("Target version:");
                // Six version fields go into the numbered placeholders {0}–{5} in the order they
                // are passed. The supported-versions loop below uses the same format, so target
                // and supported entries read alike.
                s.AppendLine(string.Format("Package id: '{0}'. Package: '{1}'. Version id: '{2}'. Version: '{3}'. Tenant: '{4}'.  Database version: '{5}'.",
                    request.TargetVersion.PackageId,request.TargetVersion.Package,request.TargetVersion.VersionId,request.TargetVersion.Version,request.TargetVersion.Tenant,request.TargetVersion.DatabaseVersion));
            }

            // A null `SupportedVersions` is logged as "No versions." An empty non-null sequence
            // prints only the "Supported versions:" heading.
            if (request.SupportedVersions == null)
            {
                s.AppendLine("Supported versions: No versions.");
            }
            else
            {
                s.AppendLine("Supported versions:");
                foreach (var version in request.SupportedVersions)
                {
                    s.AppendLine(string.Format("Package id: '{0}'. Package: '{1}'. Version id: '{2}'. Version: '{3}'. Tenant: '{4}'.  Database version: '{5}'.",
                        version.PackageId, version.Package, version.VersionId, version.Version, version.Tenant, version.DatabaseVersion));
                }
            }

            // `AppendLine` leaves a newline after the last line; `TrimEnd` removes it so the
            // message does not end in a blank line.
            return s.ToString().TrimEnd();
        }

        public static string ToLogMessageInternal(this IPopulateLegacyDatabase request)
        {
            return $"{request.MasterDatabaseDescriptor}. " + "Script file: '" + request.ScriptFilePathAndName + "'. SQL Server instance: '" + request.FullyQualifiedInstanceName + "'. Database: '" + request.Database + "'.";
        }

         
        public static string ToLogMessageInternal(this IPopulateMediaShare request)
        {
            // Null becomes "-" here, and the whitespace check below also maps empty or blank
            // values to "-". The flag field therefore never shows up blank in the log.
            string publicMediaShareWasLocatedOnRootOfDrive = request.PublicMediaShareWasLocatedOnRootOfDrive == null ? "-" : request.PublicMediaShareWasLocatedOnRootOfDrive;

            if (string.IsNullOrWhiteSpace(publicMediaShareWasLocatedOnRootOfDrive))
            {
                publicMediaShareWasLocatedOnRootOfDrive = "-";
            }

            return new StringBuilder(5).Append("ServerSetupSourceDirectory: '" + request.ServerSetupSourceDirectory + "'. ")
                .Append($"PublicMediaShare: '{request.PublicMediaShare}'. ")
                .Append($"SecureMediaShare: '{request.SecureMediaShare}'. ")
                .Append("SecureMediaShareMoveBlackList: '" + string.Join(",", request.SecureMediaShareMoveBlackList) + "'")
                .Append("PublicMediaShareWasLocatedOnRootOfDrive: " + publicMediaShareWasLocatedOnRootOfDrive)
                .ToString();
        }

        public static string ToLogMessageInternal(this IRabbitMQClientConfiguration request)
        {
            return request.ExePath + " ServerName: " + request.ServerName;
        }

        public static string ToLogMessageInternal(this IRabbitMqServerConfiguration request)
        {
            return "Virtual Host: " + request.VirtualHost;
        }

        public static string ToLogMessageInternal(this IRegisterLegacyStation request)
        {
            // A null, empty or whitespace-only master data path is written as the word null, so a
            // blank value can still be seen in the log.
            return "Station name: '" + request.StationName + $"'. Data path: '{request.DataPath}'. Master data path: '{(string.IsNullOrWhiteSpace(request.MasterDataPath) ? "null" : request.MasterDataPath)}'.";
        }

        public static string ToLogMessageInternal(this IRestartWindowsService request)
        {
            return
                $"ServiceName: {request.ServiceName}, WaitPeriod: {request.WaitPeriod}";
        }

        public static string ToLogMessageInternal(this IRestoreLegacyFolder request)
        {
            return "Destination directory: '" + request.DestinationDirectory + "'.";
        }

        public static string ToLogMessageInternal(this IRunMsi request)
        {
            return "Msi file path: '" + request.MsiPath + "', Msi file arguments: '" + request.MsiArguments + "'";
        }

      public static string ToLogMessageInternal(this IAdjustServerConfigurationFiles request)
      {
         // `nameof` takes the labels from the property names, so those labels follow a property
         // rename. The media shares are formatted by the `SetupMediaShareItem` overload.
         return new StringBuilder().Append("InstallLocation: '" + request.InstallLocation + "'. ")
            .Append("MediaShare: '" + request.MediaShare.ToLogMessageInternal() + "'. ")
            .Append($"{nameof(request.CurrentS4Version)}: '{request.CurrentS4Version}'. ")
            .Append($"{nameof(request.WizardStartTimeStamp)}: '{request.WizardStartTimeStamp}'. ")
            .Append($"{nameof(request.DatabasePort)}: '{request.DatabasePort}'. ")
            .Append($"{nameof(request.SslPort)}: '{request.SslPort}'. ")
            .Append($"{nameof(request.NonSslPort)}: '{request.NonSslPort}'. ")
            .Append($"{nameof(request.AppServiceSslPort)}: '{request.AppServiceSslPort}'. ")
            .Append($"{nameof(request.SecuredDataServicesPort)}: '{request.SecuredDataServicesPort}'. ")
            .Append("RabbitMqServerName: '" + request.RabbitMqServerName + "'. ")
            .Append($"{nameof(request.RabbitMqServicePort)}: '{request.RabbitMqServicePort}'. ")
            .Append($"{nameof(request.HighSecuredAppServicesPort)}: '{request.HighSecuredAppServicesPort}'. ")
            .Append("SecureMediaShare: '" + request.SecureMediaShare.ToLogMessageInternal() + "'. ")
            .ToString();
      }

      public static string ToLogMessageInternal(this ICreateWindowsTask request)
        {
            return "Name: '" + request.Name + "'. Executing program: '" + request.ExecutingProgram + "'. Account: '" + request.Account + "'.";
        }

        public static string ToLogMessageInternal(this IDeleteWindowsTask request)
        {
            return "Name: '" + request.Name + "'. ";
        }

        public static string ToLogMessageInternal(this IVerifyDatabaseConnectivity request)
        {
            return "Instance fullname: '" + request.InstanceFullName + "'. Database name: '" + request.DatabaseName + "'. Database description: '" + request.DatabaseDescription + "'. Admin login: '" + request.AdminLogin + "'.";
        }

        public static string ToLogMessageInternal(this IReInstallWindowsService request)
        {
            // Fields are joined by string concatenation in a fixed order; the display name and
            // uninstall timeout follow on with no period between them.
            return "Service name: '" + request.ServiceName + "'. Executable: '" + request.Executable + "'. User: '" + request.User + "'. Root URL: '" + request.RootUrl + "'. SqlServer: '" + request.SqlServer + "'. SqlServerInstanceName: '" + request.SqlServerInstanceName + "'DisplayName: '" + request.DisplayName + "'" + $"ServiceUninstallTimeOutInSec: '{request.ServiceUninstallTimeOutInSec}'";
        }

        public static string ToLogMessageInternal(this IUninstallWindowsService request)
        {
            return "Service name: '" + request.ServiceName + $"'. ServiceUninstallTimeOutInSec: '{request.ServiceUninstallTimeOutInSec}'";
        }

        public static string ToLogMessageInternal(this IWriteDeploymentShareRegistryValues request)
        {
            // Logs the public and secure deployment shares next to the registry values they are
            // written under, as two value pairs.
            return "Deployment share registry value: '" + request.DeploymentShareRegistryValue + "'. Deployment share: '" + request.DeploymentShare + "'. Deployment secure share registry value: '" + request.DeploymentSecureShareRegistryValue + "'. Deployment secure share: '" + request.DeploymentSecureShare + "'.";
        }

        public static string ToLogMessageInternal(this IWriteServiceDiscoveryFile request)
        {
            return $"Discovery file: '{request.DiscoveryFile}'. Server: '{request.Server}'. Port: '{request.Port}'.";
        }

        public static string ToLogMessageInternal(this IXgClientConfigurationMigration request)
        {
            // The legacy database descriptor is appended through its own `ToString` after the path
            // fields.
            return "Migration tool: '" + request.MigrationTool + "'. PDATA path: '" + request.PdataPath + "'. New Sidexis path: '" + request.NewSidexisPath + "'. Old Sidexis path: '" + request.OldSidexisPath + "'. " + $"{request.LegacyDatabaseDescriptor}";
        }

        public static string ToLogMessageInternal(this IXgServerConfigurationMigration request)
        {
            return "Migration tool: '" + request.MigrationTool + "'. New Sidexis path: '" + request.NewSidexisPath + "'. Old Sidexis path: '" + request.OldSidexisPath + "'. XG database user: '" + request.XgDatabaseUser + "'.";
        }

        public static string ToLogMessageInternal(this IXgVirtualization request)
        {
            // Builds one segment per destination folder, each starting with a space and repeating
            // the shared proxy folder. Two folders give two " DestinationFolder: …,
            // SidexisProxyFolder: …" segments; no folders give an empty string.
            var message = string.Empty;
            request.DestinationFolders.ForEach(folder =>
                                                   {
                                                       message += " DestinationFolder: " + folder +
                                                                  ", SidexisProxyFolder: " + request.SidexisProxyFolder;
                                                   });
            return message;
        }

        public static string ToLogMessageInternal(this IDeleteClientJob request)
        {
            // The job fields are separated by ", ", and the provisioning job id is followed by a
            // trailing comma.
            return "DataServicesRootUrl: " + request.DataServicesRootUrl + ", " +
                $"PackageId: {request.PackageId}, " +
                $"VersionId: {request.VersionId}, " +
                $"ProvisioningJobId: {request.ProvisioningJobId},";
        }

        public static string ToLogMessageInternal(this IDeleteServerJob request)
        {
            return $"PackageId: {request.PackageId}, " +
                   $"VersionId: {request.VersionId}, " +
                   $"ProvisioningJobId: {request.ProvisioningJobId}";
        }

        public static string ToLogMessageInternal(this IUnregisterLegacyStation request)
        {
            return "Station name: '" + request.StationName + "'.";
        }
        #region Public

        /// <summary>
        /// Joins the messages of hints in one category using `separator`. If no hint matches, the
        /// result is an empty string.
        /// </summary>
        public static string GetMessageOfType(this IEnumerable<Hint> hints, HintCategory hintCategory, string separator = ", ")
        {
            return string.Join(separator, hints.GetMessagesOfType(hintCategory));
        }

        /// <summary>
        /// Filters hints by category and projects each one to its message. The query is deferred,
        /// so it reads `hints` again each time the result is enumerated.
        /// </summary>
        public static IEnumerable<string> GetMessagesOfType(this IEnumerable<Hint> hints, HintCategory hintCategory)
        {
            return hints.Where(hint => hint.Category == hintCategory).Select(hint => hint.Message);
        }

        /// <summary>
        /// Groups hint messages by category in the order each category first appears. Each group
        /// becomes one line, "CategoryName:" followed by its messages joined with `separator`. For
        /// two Warning hints "a" and "b" with the default separator the line is "Warning:a, b".
        /// </summary>
        public static string ToLogMessageInternal(this IEnumerable<Hint> hints, string separator = ", ")
        {
            var sb = new StringBuilder();

            foreach (var grouping in hints.ToLookup(hint => hint.Category,
                                                         hint => hint.Message))
            {
                if (grouping.Any())
                {
                    // `Enum.GetName` gives the declared name of the category. For a value with no
                    // declared name it returns null, and the line then starts with just ":".
                    sb.Append(Enum.GetName(typeof(HintCategory), grouping.Key) + ":");
                    // `AppendLine` ends every group, including the last, with a newline. Unlike
                    // the populate-database overload, this result is not trimmed.
                    sb.AppendLine(string.Join(separator, grouping));
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}

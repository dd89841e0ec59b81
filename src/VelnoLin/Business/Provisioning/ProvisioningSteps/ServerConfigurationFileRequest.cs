/*
 * Holds the values needed to produce a server configuration file (install location, media share
 * path, current version, a timestamp and several ports) and turns them into a
 * TextSubstitutionContext. The request is immutable after construction. Assert checks the
 * location, share and version, and ToServerTextSubstitutionContext maps named tokens to functions
 * that return these values as strings. Each rule is a lambda over the request, so its value is
 * produced when the context invokes it; the media share path is the exception, since it is turned
 * into a string up front.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Services.Core;
using System;
using System.Globalization;
using System.Text;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    public class ServerConfigurationFileRequest : IActionRequest, IRequest
    {
        public ServerConfigurationFileRequest(string installLocation, UncName mediaShareUncPath, Version currentS4Version, DateTime wizardStartTimeStamp, Int32 databasePort, Int32 sslPort, Int32 appServiceSslPort, int nonSslPort)
        {
            InstallLocation = installLocation;
            MediaShareUncPath = mediaShareUncPath;
            CurrentS4Version = currentS4Version;
            WizardStartTimeStamp = wizardStartTimeStamp;
            DatabasePort = databasePort;
            SslPort = sslPort;
            AppServiceSslPort = appServiceSslPort;
            NonSslPort = nonSslPort;
        }

        public String InstallLocation { get; }

        public UncName MediaShareUncPath { get; }

        public Version CurrentS4Version { get; }

        public DateTime WizardStartTimeStamp { get; }

        public int DatabasePort { get; }

        public int SslPort { get; }

        public int AppServiceSslPort { get; }

        public int NonSslPort { get; }

        /// <summary>
        /// Each property is written as "Name: 'value'. "; WizardStartTimeStamp uses DateTime's
        /// default ToString, so its text follows the current culture's date format.
        /// </summary>
        public string ToLogMessageInternal()
        {
            var builder = new StringBuilder();
            builder.Append($"{nameof(InstallLocation)}: '{InstallLocation}'. ");
            builder.Append($"{nameof(MediaShareUncPath)}: '{MediaShareUncPath}'. ");
            builder.Append($"{nameof(CurrentS4Version)}: '{CurrentS4Version}'. ");
            builder.Append($"{nameof(WizardStartTimeStamp)}: '{WizardStartTimeStamp}'. ");
            builder.Append($"{nameof(DatabasePort)}: '{DatabasePort}'. ");
            builder.Append($"{nameof(SslPort)}: '{SslPort}'. ");
            builder.Append($"{nameof(NonSslPort)}: '{NonSslPort}'. ");
            builder.Append($"{nameof(AppServiceSslPort)}: '{AppServiceSslPort}'. ");

            return builder.ToString();
        }
    }

    public static class ServerConfigurationFileRequestExtensions
    {
        /// <summary>
        /// Ports and the timestamp are accepted as given, including zero ports; the media share
        /// must be non-null and report IsValid.
        /// </summary>
        public static void Assert(this ServerConfigurationFileRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.NotNullOrWhiteSpace(request.InstallLocation, () => request.InstallLocation);
            Assertion.NotNull(request.MediaShareUncPath, () => request.MediaShareUncPath);
            Assertion.IsTrue(request.MediaShareUncPath.IsValid);
            Assertion.NotNull(request.CurrentS4Version, () => request.CurrentS4Version);
        }

        /// <summary>
        /// Needs a non-null MediaShareUncPath, because it is converted to a string immediately; the
        /// other values are read only when a rule runs.
        /// </summary>
        public static TextSubstitutionContext ToServerTextSubstitutionContext(this ServerConfigurationFileRequest request)
        {
            var mediaShare = request.MediaShareUncPath.ToString();
            var dataSource = new TextSubstitutionContext()
                .AddSubstitutionRule("CurrentS4VersionFunc", () =>
                {
                    return request.CurrentS4Version.ToString();
                })
                .AddSubstitutionRule("DatabasePortFunc", () =>
                {
                    // Ports are formatted with the invariant culture, so the text does not depend
                    // on the machine's regional settings; for example 8443 becomes "8443".
                    return request.DatabasePort.ToString(CultureInfo.InvariantCulture);
                })
                .AddSubstitutionRule("MachineNameFunc", () =>
                {
                    // Read from the local machine each time the rule runs, not from the request.
                    return Environment.MachineName;
                })
                .AddSubstitutionRule("PDataUncPathFunc", () =>
                {
                    return mediaShare;
                })
                .AddSubstitutionRule("ServiceNonSslPortFunc", () =>
                {
                    return request.NonSslPort.ToString(CultureInfo.InvariantCulture);
                })
                .AddSubstitutionRule("ServiceSslPortFunc", () =>
                {
                    return request.SslPort.ToString(CultureInfo.InvariantCulture);
                })
                .AddSubstitutionRule("AppServiceSslPortFunc", () =>
                {
                    return request.AppServiceSslPort.ToString(CultureInfo.InvariantCulture);
                })
                .AddSubstitutionRule("S4InstallLocationFunc", () =>
                {
                    // Returned as stored; Assert guarantees it is not blank.
                    return request.InstallLocation;
                })
                .AddSubstitutionRule("SxUserPasswordFunc", () =>
                {
                    // Returns a fixed literal rather than a value taken from the request.
                    return "<SX_USER_PASSWORD>";
                });

            return dataSource;
        }
    }
}

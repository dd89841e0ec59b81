/*
 * Builds the server-side text substitution context by registering named rules for the request's
 * version, database and service ports and install location, plus values taken from the local
 * machine. Each AddSubstitutionRule result feeds the next call, and the last one is returned. Port
 * delegates format with invariant culture, so their output carries no locale-specific grouping.
 */
namespace VelnoLin.Business.Provisioning.Extensions
{
    using System;
    using System.Globalization;

    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

    public static class RetrieveServerPrerequisitesRequestExtensions
    {
        public static TextSubstitutionContext ToServerTextSubstitutionContext(this RetrieveServerPrerequisitesRequest request)
        {
            // Unlike the client context, the share path is built once when the context is created,
            // so it keeps the machine name seen then; on host DB01 it is \\DB01\PData.
            var mediaShareUncPath = $@"\\{Environment.MachineName}\PData";
            return new TextSubstitutionContext()
                .AddSubstitutionRule(
                    "CurrentS4VersionFunc",
                    () =>
                        {
                            // The version uses its default ToString, unlike the ports.
                            return request.CurrentS4Version.ToString();
                        })
                .AddSubstitutionRule(
                    "DatabasePortFunc",
                    () =>
                        {
                            return request.DatabasePort.ToString(CultureInfo.InvariantCulture);
                        })
                .AddSubstitutionRule(
                    "MachineNameFunc",
                    () =>
                        {
                            return Environment.MachineName;
                        })
                .AddSubstitutionRule(
                    "PDataUncPathFunc", 
                    () => 
                        {
                            return mediaShareUncPath;
                        })
                .AddSubstitutionRule(
                    "ServiceNonSslPortFunc",
                    () =>
                        {
                            // The non-SSL service port and the database port appear only in this
                            // server context.
                            return request.NonSslPort.ToString(CultureInfo.InvariantCulture);
                        })
                .AddSubstitutionRule(
                    "ServiceSslPortFunc",
                    () =>
                        {
                            return request.SslPort.ToString(CultureInfo.InvariantCulture);
                        })
                .AddSubstitutionRule(
                    "AppServiceSslPortFunc", 
                    () => 
                        {
                            return request.AppServiceSslPort.ToString(CultureInfo.InvariantCulture);
                        })
                .AddSubstitutionRule(
                    "S4InstallLocationFunc", 
                    () => 
                        {
                            return request.InstallLocation;
                        })
                .AddSubstitutionRule(
                    "SxUserPasswordFunc",
                    () =>
                        {
                            // Returns a fixed placeholder token, not a value taken from the
                            // request.
                            return "<SX_USER_PASSWORD>";
                        });
        }
    }
}

/*
 * Builds a text substitution context for client prerequisites by registering named rules whose
 * delegates produce replacement text from the request and the local machine. Each delegate
 * captures the request, so its values are read only when that rule is invoked, not when the
 * context is built. Ports are formatted with invariant culture, so their text does not depend on
 * the current locale.
 */
namespace VelnoLin.Business.Provisioning.Extensions
{
    using System;
    using System.Globalization;

    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

    public static class RetrieveClientPrerequisitesRequestExtensions
    {
        public static TextSubstitutionContext ToClientTextSubstitutionContext(this RetrieveClientPrerequisitesRequest request)
        {
            return new TextSubstitutionContext()
                .AddSubstitutionRule(
                    "CurrentS4VersionFunc",
                    () =>
                        {
                            // The version uses its default ToString, unlike the ports below.
                            return request.CurrentS4Version.ToString();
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
                            // The share path is composed on each call; on host APP01 it gives
                            // \\APP01\PData.
                            return $@"\\{Environment.MachineName}\PData";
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

/*
 * Registers placeholder rules on a TextSubstitution for server and client config files, each
 * mapping a braced token to a filler that the context looks up by a name ending in Func. The
 * lambdas defer that lookup, so GetSubstitutionRuleFor runs and its function is called only when
 * GetPopulatedConfigFileContent applies the rule, and again on every such call.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration
{
    public static class ConfigFileTextSubstitutionConfigurator
    {
        public static TextSubstitution ConfigureServerConfigFileTextSubstitution(TextSubstitution substitution, TextSubstitutionContext ctx)
        {
            // Adds eight rules to the passed instance and returns that same instance; calling this
            // twice on one instance adds every rule a second time.
            return substitution
                .AddRule("{SxUserPassword}", () => ctx.GetSubstitutionRuleFor("SxUserPasswordFunc")())
                .AddRule("{CurrentS4Version}", () => ctx.GetSubstitutionRuleFor("CurrentS4VersionFunc")())
                .AddRule("{MachineName}", () => ctx.GetSubstitutionRuleFor("MachineNameFunc")())
                .AddRule("{ServiceSslPort}", () => ctx.GetSubstitutionRuleFor("ServiceSslPortFunc")())
                .AddRule("{ServiceNonSslPort}", () => ctx.GetSubstitutionRuleFor("ServiceNonSslPortFunc")())
                .AddRule("{DatabasePort}", () => ctx.GetSubstitutionRuleFor("DatabasePortFunc")())
                .AddRule("{PDataUncPath}", () => ctx.GetSubstitutionRuleFor("PDataUncPathFunc")())
                .AddRule("{S4InstallLocation}", () => ctx.GetSubstitutionRuleFor("S4InstallLocationFunc")());
        }

        public static TextSubstitution ConfigureClientConfigFileTextSubstitution(TextSubstitution substitution, TextSubstitutionContext ctx)
        {
            // Same set as the server minus {ServiceNonSslPort} and {DatabasePort}, so those tokens
            // stay as literal text in client files.
            return substitution
                .AddRule("{SxUserPassword}", () => ctx.GetSubstitutionRuleFor("SxUserPasswordFunc")())
                .AddRule("{CurrentS4Version}", () => ctx.GetSubstitutionRuleFor("CurrentS4VersionFunc")())
                .AddRule("{MachineName}", () => ctx.GetSubstitutionRuleFor("MachineNameFunc")())
                .AddRule("{ServiceSslPort}", () => ctx.GetSubstitutionRuleFor("ServiceSslPortFunc")())
                .AddRule("{PDataUncPath}", () => ctx.GetSubstitutionRuleFor("PDataUncPathFunc")())
                .AddRule("{S4InstallLocation}", () => ctx.GetSubstitutionRuleFor("S4InstallLocationFunc")());
        }
    }
}

/*
 * Lets callers work with substitution rules by enum value instead of by string. Each value is
 * turned into its enum member name, and that name is the key passed to the rule set. Client and
 * server identifiers that share a member name therefore use the same key.
 */
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

namespace VelnoLin.Business.Provisioning.Extensions
{
    internal static class TextSubstitutionRuleSetExtensions
    {
        public static string GetValueFor(this TextSubstitutionRuleSet textSubstitutionRuleSet,
            ClientConfigSubstitutionIdentifiers clientConfigSubstitutionIdentifier)
        {
            // Type.GetEnumName returns null when the value matches no named member.
            var identifierAsString=typeof(ClientConfigSubstitutionIdentifiers).GetEnumName(
                clientConfigSubstitutionIdentifier);
            var substitutionGeneratorFor=textSubstitutionRuleSet.GetSubstitutionGeneratorFor(identifierAsString);
            // The generator is run now, so the string returned is produced at lookup time rather
            // than taken from a stored value.
            return substitutionGeneratorFor();
        }

        public static TextSubstitutionRuleSet AddSubstitutionRule(this TextSubstitutionRuleSet textSubstitutionRuleSet,
            ClientConfigSubstitutionIdentifiers clientConfigSubstitutionIdentifier, string substitutionValue)
        {
            var identifierAsString=typeof(ClientConfigSubstitutionIdentifiers).GetEnumName(
                clientConfigSubstitutionIdentifier);
            return textSubstitutionRuleSet.AddSubstitutionRule(identifierAsString, substitutionValue);
        }

        public static TextSubstitutionRuleSet AddSubstitutionRule(this TextSubstitutionRuleSet textSubstitutionRuleSet,
            ServerConfigSubstitutionIdentifiers serverConfigSubstitutionIdentifier, string substitutionValue)
        {
            var identifier=typeof(ServerConfigSubstitutionIdentifiers).GetEnumName(serverConfigSubstitutionIdentifier);
            return textSubstitutionRuleSet.AddSubstitutionRule(identifier, substitutionValue);
        }
    }
}

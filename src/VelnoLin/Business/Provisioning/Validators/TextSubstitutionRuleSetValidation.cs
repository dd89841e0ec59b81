/*
 * Checks that a text substitution rule set has a rule for every member name of an identifier enum,
 * client or server. Each entry point asserts the set is not null, then walks the enum's names and
 * asserts ContainsRule for each one, with a message naming the missing identifier.
 */
#nullable enable
#region

using System;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;
using VelnoLin.Infrastructure.Core.Assertions;

#endregion


namespace VelnoLin.Business.Provisioning.Validators
{
    internal static class TextSubstitutionRuleSetValidation
    {
        internal static void ValidateClientSubstitutions(this TextSubstitutionRuleSet textSubstitutionRuleSet)
        {
            Assertion.NotNull(textSubstitutionRuleSet, "textSubstitutionRuleSet");
            ValidateAllSubstitutionRulesAreConfigured(textSubstitutionRuleSet, typeof(ClientConfigSubstitutionIdentifiers));
        }


        internal static void ValidateServerSubstitutions(this TextSubstitutionRuleSet textSubstitutionRuleSet)
        {
            Assertion.NotNull(textSubstitutionRuleSet, "textSubstitutionRuleSet");
            ValidateAllSubstitutionRulesAreConfigured(textSubstitutionRuleSet, typeof(ServerConfigSubstitutionIdentifiers));
        }

        private static void ValidateAllSubstitutionRulesAreConfigured(object textSubstitutionRuleSet, Type configType)
        {
            // Rules are matched by enum member name, not value, so renaming a member changes which
            // rule is required; an enum with no members checks nothing.
            string[] identifiers = Enum.GetNames(configType);
            for (var i = 0; i < identifiers.Length; i++)
            {
                string identifier = identifiers[i];
                ValidateSubstitutionRuleIsPresent(textSubstitutionRuleSet, identifier);
            }
        }

        private static void ValidateSubstitutionRuleIsPresent(object substitutionRuleSet,
            string substitutionIdentifier)
        {
            // The set arrives as object and is cast back here, so any other type throws
            // InvalidCastException.
            Assertion.IsTrue(((TextSubstitutionRuleSet)substitutionRuleSet).ContainsRule(substitutionIdentifier),
                "Invalid text substitution rule set configuration. Missing rule for '" + substitutionIdentifier +
                "'");
        }
    }
}

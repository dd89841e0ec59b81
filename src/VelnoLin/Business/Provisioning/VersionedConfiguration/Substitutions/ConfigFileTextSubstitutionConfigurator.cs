using VelnoLin.Infrastructure.Core.Assertions;
using System;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    /// <summary>
    /// Provides a set of convenience methods to configure text substitution engines for config files.
    /// </summary>
    public static class ConfigFileTextSubstitutionConfigurator
    {
        /// <summary>
        /// Configures the server configuration file text substitution engine using the specified rules.
        /// </summary>
        /// <param name="substitutionEngine">The substitution engine.</param>
        /// <param name="ruleSet">The rule set.</param>
        /// <returns></returns>
        public static TextSubstitutionEngine ConfigureServerConfigFileTextSubstitution(this TextSubstitutionEngine substitutionEngine, TextSubstitutionRuleSet ruleSet)
        {
            Assertion.NotNull(substitutionEngine, "substitutionEngine");
            Assertion.NotNull(ruleSet, "ruleSet");

            // Every name in ServerConfigSubstitutionIdentifiers must have a rule in the set, or
            // configuration stops with MissingMethodException.
            return ConfigureTextSubstitutionEngineFor(substitutionEngine, typeof(ServerConfigSubstitutionIdentifiers), ruleSet);
        }

        /// <summary>
        /// Configures the client configuration file text substitution engine using the specified rules.
        /// </summary>
        /// <param name="substitutionEngine">The substitution engine.</param>
        /// <param name="ruleSet">The rule set.</param>
        /// <returns></returns>
        public static TextSubstitutionEngine ConfigureClientConfigFileTextSubstitution(this TextSubstitutionEngine substitutionEngine, TextSubstitutionRuleSet ruleSet)
        {
            Assertion.NotNull(substitutionEngine, "substitutionEngine");

            Assertion.NotNull(ruleSet, "ruleSet");

            // Every name in ClientConfigSubstitutionIdentifiers must have a rule in the set; extra
            // rules in the set are ignored.
            return ConfigureTextSubstitutionEngineFor(substitutionEngine, typeof(ClientConfigSubstitutionIdentifiers), ruleSet);
        }

        // Use the enum definition to determine which params we're providing values for.
        private static TextSubstitutionEngine ConfigureTextSubstitutionEngineFor(this Object substitutionEngine, Type substitutionType, Object substitutionRuleSet)
        {
            // The enum member names are the placeholder identifiers, so renaming a member changes
            // the placeholder text the engine looks for in config files.
            string[] substitutions = System.Enum.GetNames(substitutionType);
            for (int index = 0; index < substitutions.Length; index++)
            {
                // Retrieve the generator for the given substitution.
                string substitutedText = substitutions[index];
                // Throws on the first name with no rule; rules already added to the engine stay
                // there, leaving it partly configured.
                TextSubstitutionRule.SubstitutionContentGenerator substitutionContentGenerator = ((TextSubstitutionRuleSet)substitutionRuleSet).GetSubstitutionGeneratorFor(substitutedText);

                // Add the configuration to the substitution engine.
                ((TextSubstitutionEngine)substitutionEngine).AddRule(substitutedText, substitutionContentGenerator);
            }

            // Hand over the substitution engine, ready to go.
            return (TextSubstitutionEngine)substitutionEngine;
        }
    }
}

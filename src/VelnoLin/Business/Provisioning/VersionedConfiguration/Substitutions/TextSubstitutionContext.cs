/*
 * Maps text identifiers to delegates that generate substitution content. Rules are added by
 * chained calls and looked up by identifier. The lookup fails with an exception rather than
 * returning null when an identifier was never registered.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    public class TextSubstitutionContext
    {
        private readonly Dictionary<string, TextSubstitutionRule.SubstitutionContentGenerator> _substitutionRules = new Dictionary<string, TextSubstitutionRule.SubstitutionContentGenerator>();

        /// <summary>
        /// Returns the same instance, so rules can be chained. Rejects a blank identifier or a null
        /// generator. Adding an identifier twice throws, because Dictionary.Add rejects duplicate
        /// keys.
        /// </summary>
        public TextSubstitutionContext AddSubstitutionRule(string generatorIdentitfier, TextSubstitutionRule.SubstitutionContentGenerator generator)
        {
            if (string.IsNullOrWhiteSpace(generatorIdentitfier))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", "generatorIdentitfier");
            }

            if (generator == null)
            {
                throw new ArgumentNullException("generator");
            }

            _substitutionRules.Add(generatorIdentitfier, generator);
            return this;
        }

        /// <summary>
        /// Lookup uses the dictionary's default, case-sensitive string comparison. An unknown
        /// identifier throws MissingMethodException, and a null identifier throws from the
        /// dictionary itself.
        /// </summary>
        public TextSubstitutionRule.SubstitutionContentGenerator GetSubstitutionRuleFor(string generatorIdentitfier)
        {
            TextSubstitutionRule.SubstitutionContentGenerator substitutionFunc;
            if (_substitutionRules.TryGetValue(generatorIdentitfier, out substitutionFunc))
            {
                return substitutionFunc;
            }

            throw new MissingMethodException(String.Format("Cannot retrieve substitution func for identier '{0}.'", generatorIdentitfier));
        }
    }
}

using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    /// <summary>
    /// Represents a set of text substitution rules.
    /// </summary>
    public class TextSubstitutionRuleSet
    {
        /// <summary>
        /// Maps each placeholder name to the generator that yields its replacement text; names are
        /// compared ordinally and case-sensitively, so they must match the enum names exactly.
        /// </summary>
        private readonly Dictionary<string, TextSubstitutionRule.SubstitutionContentGenerator> _substitutionRules;

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSubstitutionRuleSet"/> class.
        /// </summary>
        public TextSubstitutionRuleSet()
        {
            _substitutionRules = new Dictionary<string, TextSubstitutionRule.SubstitutionContentGenerator>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a text substitution rule to the set.
        /// </summary>
        /// <param name="generatorIdentifier">The generator identifier.</param>
        /// <param name="generator">The generator.</param>
        /// <returns></returns>
        public TextSubstitutionRuleSet AddSubstitutionRule(string generatorIdentifier, TextSubstitutionRule.SubstitutionContentGenerator generator)
        {
            if (String.IsNullOrWhiteSpace(generatorIdentifier))
                throw new ArgumentException("Identifier cannot be null or whitespace.", "generatorIdentifier");

            if (generator == null)
                throw new ArgumentNullException("generator");

            // Dictionary.Add throws ArgumentException on a duplicate identifier, so each
            // placeholder can be registered only once per set.
            _substitutionRules.Add(generatorIdentifier, generator);
            return this;
        }

        /// <summary>
        /// Adds a text substitution rule to the set.
        /// </summary>
        /// <param name="generatorIdentifier">The generator identifier.</param>
        /// <param name="textValue">The text value.</param>
        /// <returns></returns>
        public TextSubstitutionRuleSet AddSubstitutionRule(string generatorIdentifier, string textValue)
        {
            if (String.IsNullOrWhiteSpace(generatorIdentifier))
                throw new ArgumentException("The generatorIdentifier cannot be null or whitespace.", "generatorIdentifier");

            // The fixed value is captured in a closure, so a null textValue is accepted here and
            // later reaches string.Replace as a null replacement.
            _substitutionRules.Add(generatorIdentifier, () => textValue);
            return this;
        }

        /// <summary>
        /// Gets the substitution generator for the specified substitution identifier.
        /// </summary>
        /// <param name="generatorIdentifier">The generator identifier.</param>
        /// <returns></returns>
        /// <exception cref="System.MissingMethodException"></exception>
        public TextSubstitutionRule.SubstitutionContentGenerator GetSubstitutionGeneratorFor(string generatorIdentifier)
        {
            TextSubstitutionRule.SubstitutionContentGenerator substitutionGenerator;
            // An unknown identifier throws rather than returning null, so every name the caller
            // asks for must already be registered; a null identifier makes TryGetValue throw
            // ArgumentNullException.
            if (_substitutionRules.TryGetValue(generatorIdentifier, out substitutionGenerator) == false)
                throw new MissingMethodException($"Cannot retrieve substitution func for identifier '{generatorIdentifier}'.");

            return substitutionGenerator;
        }

        /// <summary>
        /// Determines whether a particular rule is in this set.
        /// </summary>
        /// <param name="generatorIdentifier">The generator key.</param>
        /// <returns></returns>
        public bool ContainsRule(string generatorIdentifier)
        {
            // A null identifier makes ContainsKey throw ArgumentNullException instead of returning
            // false.
            return _substitutionRules.ContainsKey(generatorIdentifier);
        }

        #endregion
    }
}

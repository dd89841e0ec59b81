using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    /// <summary>
    /// Provides a text substitution engine for config file migration logic.
    /// </summary>
    public class TextSubstitutionEngine
    {
        /// <summary>
        /// Rules run in insertion order, which is the enum declaration order when set up by the
        /// configurator.
        /// </summary>
        private readonly IList<TextSubstitutionRule> _textSubstitutionRules;

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSubstitutionEngine"/> class.
        /// </summary>
        public TextSubstitutionEngine()
        {
            _textSubstitutionRules = new List<TextSubstitutionRule>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Adds a <see cref="TextSubstitutionRule"/>.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="generator">The generator.</param>
        /// <returns></returns>
        public TextSubstitutionEngine AddRule(string identifier, TextSubstitutionRule.SubstitutionContentGenerator generator)
        {
            _textSubstitutionRules.Add(new TextSubstitutionRule(identifier, generator));
            return this;
        }

        /// <summary>
        /// Gets the substituted text content.
        /// </summary>
        /// <param name="textContent">Content of the text.</param>
        /// <returns></returns>
        public string GetSubstitutedTextContent(string textContent)
        {
            // Null and empty input come back unchanged, and no generator is invoked for them.
            if (String.IsNullOrEmpty(textContent))
                return textContent;

            foreach (TextSubstitutionRule substitutionRule in _textSubstitutionRules)
            {
                // An identifier "Port" matches the literal text "{Port}"; the match is ordinal and
                // case-sensitive.
                string substitutionPlaceholder = "{" + substitutionRule.Identifier + "}";
                // Each generator is invoked on every call, so a generator that makes new values
                // can give different text each time. Text inserted by an earlier rule can itself
                // be replaced by a later rule.
                textContent = textContent.Replace(substitutionPlaceholder, substitutionRule.ContentGenerator.Invoke());
            }

            return textContent;
        }

        /// <summary>
        /// Provides the resolved substitution rules as a set of KeyValuePair instances for processing in provisioning.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, string>> ProvideResolvedSubstitutionRules()
        {
            // Deferred: generators run each time the result is enumerated, so enumerating twice
            // can yield values that differ from each other and from those written into the text.
            return _textSubstitutionRules.Select(rule => new KeyValuePair<string, string>(rule.Identifier, rule.ContentGenerator.Invoke()));
        }
        #endregion
    }
}

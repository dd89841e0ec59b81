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

        /// <summary>
        /// Generated content per rule, so each generator runs at most once.
        /// </summary>
        private readonly Dictionary<TextSubstitutionRule, string> _resolvedContents;

        #region .ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="TextSubstitutionEngine"/> class.
        /// </summary>
        public TextSubstitutionEngine()
        {
            _textSubstitutionRules = new List<TextSubstitutionRule>();
            _resolvedContents = new Dictionary<TextSubstitutionRule, string>();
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
                // Each generator is invoked once and its value is reused, so the text matches the
                // exported parameters. Text inserted by an earlier rule can itself
                // be replaced by a later rule.
                textContent = textContent.Replace(substitutionPlaceholder, ResolveContent(substitutionRule));
            }

            return textContent;
        }

        /// <summary>
        /// Provides the resolved substitution rules as a set of KeyValuePair instances for processing in provisioning.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<KeyValuePair<string, string>> ProvideResolvedSubstitutionRules()
        {
            // Values are generated once per rule and reused, so they match those written into the text.
            return _textSubstitutionRules.Select(rule => new KeyValuePair<string, string>(rule.Identifier, ResolveContent(rule))).ToList();
        }

        private string ResolveContent(TextSubstitutionRule rule)
        {
            string content;
            if (!_resolvedContents.TryGetValue(rule, out content))
            {
                content = rule.ContentGenerator.Invoke();
                _resolvedContents[rule] = content;
            }
            return content;
        }
        #endregion
    }
}

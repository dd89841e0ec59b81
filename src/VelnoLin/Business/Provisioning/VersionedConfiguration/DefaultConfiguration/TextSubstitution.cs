/*
 * Keeps an ordered list of token-to-filler rules and rewrites text by applying them one after
 * another.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration
{
    public class TextSubstitution
    {
        private readonly IList<TextSubstitutionRule> _textSubstitutionRules;

        public TextSubstitution()
        {
            _textSubstitutionRules = new List<TextSubstitutionRule>();
        }

        public TextSubstitution AddRule(string identifier, Func<string> fillerFunc)
        {
            _textSubstitutionRules.Add(new TextSubstitutionRule(identifier, fillerFunc));
            return this;
        }

        public string GetPopulatedConfigFileContent(string textContent)
        {
            // Rules run in insertion order on the running result, so a filled value holding a
            // later rule's token gets replaced too; each filler is called even when its token is
            // absent.
            foreach (var substitutionRule in _textSubstitutionRules)
            {
                textContent = textContent.Replace(substitutionRule.Identifier, substitutionRule.FillerFunc());
            }
            return textContent;
        }
    }
}

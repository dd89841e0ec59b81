/*
 * Pairs a literal token with the function that supplies its replacement text; the function is only
 * stored here, not called.
 */
using System;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration
{
    public class TextSubstitutionRule
    {
        public TextSubstitutionRule(string identifier, Func<string> fillerFunc)
        {
            Identifier = identifier;
            FillerFunc = fillerFunc;
        }

        public string Identifier { get; }
        public Func<string> FillerFunc { get; }
    }
}

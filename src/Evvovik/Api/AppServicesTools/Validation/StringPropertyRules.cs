using System;
using System.Collections.Generic;

namespace Evvovik.Api.AppServicesTools.Validation
{
    /// <summary>
    /// Rules on one string property. A null value breaks only <see cref="NotNullOrWhitespace"/>; the
    /// other rules judge a value that is there.
    /// </summary>
    public class StringPropertyRules
    {
        private readonly string _propertyName;
        private readonly List<KeyValuePair<Func<string, bool>, string>> _rules = new List<KeyValuePair<Func<string, bool>, string>>();

        internal StringPropertyRules(string propertyName)
        {
            _propertyName = propertyName;
        }

        public StringPropertyRules NotNullOrWhitespace()
        {
            return Add(value => !string.IsNullOrWhiteSpace(value), "must not be empty");
        }

        /// <summary>
        /// The value can stand in a URI path as it is: it holds no character that would be escaped.
        /// </summary>
        public StringPropertyRules IsCompatibleUriPart()
        {
            return Add(value => value == null || Uri.EscapeDataString(value) == value, "must hold only characters that may stand in a URI");
        }

        public StringPropertyRules IsValidAbsoluteUri()
        {
            return Add(value => Uri.IsWellFormedUriString(value, UriKind.Absolute), "must be an absolute URI");
        }

        public StringPropertyRules IsNullOrValidAbsoluteUri()
        {
            return Add(value => value == null || Uri.IsWellFormedUriString(value, UriKind.Absolute), "must be empty or an absolute URI");
        }

        internal IEnumerable<string> Check(string value)
        {
            foreach (var rule in _rules)
            {
                if (!rule.Key(value))
                {
                    yield return $"{_propertyName} {rule.Value}.";
                }
            }
        }

        private StringPropertyRules Add(Func<string, bool> isValid, string violation)
        {
            _rules.Add(new KeyValuePair<Func<string, bool>, string>(isValid, violation));
            return this;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelnoLin.Infrastructure.Core;

/// <summary>
/// Class to decide whether a string value matches one of wildcard string patterns.
/// </summary>
public class WildcardPatternsMatcher
{
    /// <summary>
    /// Patterns without '*' or '?' are matched here by exact comparison, ignoring case under the
    /// invariant culture, instead of through a regex.
    /// </summary>
    private readonly ISet<string> _matchingSet;
    private readonly IList<Regex> _regexMatchers;

    /// <summary>
    /// Ctor.
    /// </summary>
    /// <param name="matchPatterns">List of wildcard string patterns.</param>
    public WildcardPatternsMatcher(IEnumerable<string> matchPatterns)
    {
        _regexMatchers = new List<Regex>();
        _matchingSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        Initialize(matchPatterns, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    /// <summary>
    /// Gets a flag indicating whether the given value matches against at least one wildcard string pattern.
    /// </summary>
    /// <param name="value">Value to match.</param>
    /// <returns>True if the given value matches against at least one wildcard string pattern.</returns>
    public bool Matches(string value)
    {
        // The set lookup runs first, so literal patterns cost one hash lookup; regexes are tried
        // in list order only when it misses.
        return (_matchingSet.Contains(value) || _regexMatchers.Any(regex => regex.IsMatch(value)));
    }

    private void Initialize(IEnumerable<string> matchPatterns, RegexOptions regexOptions)
    {
        foreach (var matchPattern in matchPatterns)
        {
            // A pattern with any '*' or '?' becomes a regex; every other pattern, including an
            // empty one, goes to the exact-match set.
            if (matchPattern.Contains("*") || matchPattern.Contains("?"))
            {
                _regexMatchers.Add(BuildWildcardStringMatcherRegex(matchPattern, regexOptions));
            }
            else
            {
                _matchingSet.Add(matchPattern);
            }
        }
    }

    private static Regex BuildWildcardStringMatcherRegex(string pattern, RegexOptions regexOptions)
    {
        // Anchoring both ends makes the whole value match, so "ab*" accepts "abc" but not "xabc".
        var regexPattern = "^";

        foreach (var patternChar in pattern)
        {
            switch (patternChar)
            {
                case '*':
                    regexPattern += ".*";
                    break;

                case '?':
                    // '?' consumes exactly one character, so "a?c" matches "abc" but not "ac" or
                    // "abbc".
                    regexPattern += ".";
                    break;

                default:
                    // Wrapping each escaped char in a class keeps it literal; for example "a-b"
                    // becomes "^[a][-][b]$".
                    regexPattern += "[" + Regex.Escape(patternChar.ToString()) + "]"; // Normal chars and char "-" between "[" and "]".
                    break;
            }
        }

        regexPattern += "$";

        return new Regex(regexPattern, regexOptions);
    }
}

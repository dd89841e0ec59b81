/*
 * Finds a version number inside configuration file text, written as an XML comment like the one in
 * the doc comment below. TryGetS4Version returns null when no such comment exists or its value
 * cannot be parsed, and GetS4VersionOrDefault uses 4.0.0 in that case. Only the first matching
 * comment is used; any later ones are only logged.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies.Metadata
{
    public class ConfigFileMetadataParser
    {
        /// <summary>
        /// Multiline makes ^ and $ match at each line, so the comment must stand alone on its own
        /// line. ExplicitCapture keeps only the named version group.
        /// </summary>
        private static readonly Regex VersionRegex = 
            new Regex(@"^\s*<!--\s*S4Version\s*=\s*""(?<version>[^""]+)""\s*-->\s*$", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

        private static readonly Version FirstSidexis4Version = new Version(4, 0, 0);

        private readonly ILogger _logger;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigFileMetadataParser(ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Returns a S4Version object from a metadata comment in a XML configuration file
        /// <!-- S4Version="2.17.5" -->
        /// </summary>
        public Version TryGetS4Version(string configFileContent)
        {
            List<Match> matches = VersionRegex
                .Matches(configFileContent)
                .Cast<Match>()
                .Select(match => match)
                .ToList();

            // The match at index 0 is the one returned, so every later match is only reported at
            // info level.
            foreach (var m in matches.Where((m, i) => i > 0))
            {
                _logger.Info($"another S4Version found at pos '{m.Index}' with value '{m.Groups["version"].Value}''.");
            }

            var version = matches
                .Select(m => m.Groups["version"].Value)
                .FirstOrDefault();

            // FirstOrDefault yields null when no line matched.
            if(version == null)
            {
                return null;
            }

            try
            {
                // Version throws for strings such as "2" or "a.b". That failure is logged and
                // turned into null rather than thrown.
                return new Version(version);
            }
            catch(Exception ex)
            {
                _logger.Error($"Cannot convert version string '{version}' to Version object. Reason '{ex.Message}'.");
                return null;
            }
        }

        /// <summary>
        /// returns version information or 4.0.0 if information are not available
        /// </summary>
        public Version GetS4VersionOrDefault(string configFileContent)
        {
            return TryGetS4Version(configFileContent) ?? FirstSidexis4Version;
        }
    }
}

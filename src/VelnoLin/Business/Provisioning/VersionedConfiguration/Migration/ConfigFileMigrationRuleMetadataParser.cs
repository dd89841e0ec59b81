/*
 * Reads metadata written as XML comments in a migration rule file's text: the version the rule
 * requires and the name of the config file it targets. Each value comes from the first line that
 * holds only such a comment.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
	public class ConfigFileMigrationRuleMetadataParser
	{
		private readonly Version _currentS4Version;

		/// <summary>
		/// Multiline makes ^ and $ match at each line, so the comment must be alone on its line;
		/// the value stops at a quote, so RequiredVersion = "2.1" gives 2.1.
		/// </summary>
		private static readonly Regex RequiredVersionRegex = new Regex("^\\s*<!--\\s*RequiredVersion\\s*=\\s*\"(?<RequiredVersion>[^\"]+)\"\\s*-->\\s*$", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

		private static readonly Regex ApplyToConfigFileRegex = new Regex("^\\s*<!--\\s*ApplyToConfigFile\\s*=\\s*\"(?<ApplyToConfigFile>[^\"]+)\"\\s*-->\\s*$", RegexOptions.Multiline | RegexOptions.ExplicitCapture);

		public ConfigFileMigrationRuleMetadataParser(Version currentS4Version)
		{
			this._currentS4Version = currentS4Version;
		}

		public Version GetRequiredVersion(string fileContent)
		{
			// First throws if no line matches; any later matching lines are ignored.
			string version = ConfigFileMigrationRuleMetadataParser.RequiredVersionRegex.Matches(fileContent).Cast<Match>().Select((Match match) => match).ToList<Match>().Select((Match m) => m.Groups["RequiredVersion"].Value).First<string>();
			// The literal placeholder resolves to the version given to the constructor; any other
			// text goes to the Version constructor, which throws on malformed input.
			if (version.Equals("NewestS4Version"))
			{
				return this._currentS4Version;
			}
			return new Version(version);
		}

		public string GetApplyToConfigFileName(string fileContent)
		{
			// The same first-match rule applies, so a file without this tag throws here.
			return ConfigFileMigrationRuleMetadataParser.ApplyToConfigFileRegex.Matches(fileContent).Cast<Match>().Select((Match s) => s).ToList<Match>().Select((Match m) => m.Groups["ApplyToConfigFile"].Value).First<string>();
		}
	}
}

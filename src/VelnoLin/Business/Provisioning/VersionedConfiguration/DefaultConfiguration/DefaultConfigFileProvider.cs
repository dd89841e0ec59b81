/*
 * Produces default configuration text from template files. It reads "<name>.template" from the
 * template folder asynchronously, with cancellation checks, then passes the text through the
 * substitution engine. It can also list brace-enclosed tokens left in a text, so callers can
 * report placeholders that substitution did not resolve.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.DefaultConfiguration
{
    /// <summary>
    /// PlaceholderRegex matches any run from "{" to the next "}" that has no "}" inside it, such as
    /// "{Host}" or "{}".
    /// </summary>
    public class DefaultConfigFileProvider
    {
        // ReSharper disable StringLiteralTypo
        private static readonly Regex PlaceholderRegex = new Regex("(?<Placeholder>[{][^}]*[}])", RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        // ReSharper restore StringLiteralTypo

        private readonly string _templateConfigFilesPath;
        private readonly TextSubstitutionEngine _textSubstitutionEngine;

        public DefaultConfigFileProvider(
            string templateConfigFilesPath,
            TextSubstitutionEngine textSubstitutionEngine)
        {
            _templateConfigFilesPath = templateConfigFilesPath;
            _textSubstitutionEngine = textSubstitutionEngine;
        }

        /// <summary>
        /// The content is loaded first and substituted second. A missing template or a cancellation
        /// throws before any substitution happens.
        /// </summary>
        public async Task<string> GetSubstitutedDefaultConfigFileContentAsync(string configFileName, CancellationToken cancellationToken)
        {
            var configFileContent = await ProvideConfigFileContentAsync(configFileName, cancellationToken).ConfigureAwait(false);
            return SubstituteConfigFileContent(configFileContent);
        }

        public string SubstituteConfigFileContent(string configFileContent)
        {
            return _textSubstitutionEngine.GetSubstitutedTextContent(configFileContent);
        }

        public IEnumerable<string> GetPossiblyUnsubstitutedPlaceholders(string configFileContent)
        {
            // Null, empty or whitespace input returns an empty sequence. This also keeps null away
            // from Regex.Matches, which would throw.
            if (string.IsNullOrWhiteSpace(configFileContent))
            {
                return Enumerable.Empty<string>();
            }

            // Positions are zero-based character offsets. For "a {X} b" the result is "'{X}' on
            // pos '2'".
            return PlaceholderRegex.Matches(configFileContent).Cast<Match>().Select(m => $"'{m.Value}' on pos '{m.Index}'");
        }

        public async Task<string> ProvideConfigFileContentAsync(string configFileName, CancellationToken cancellationToken)
        {
            // Example: folder "templates" and name "web.config" give
            // "templates\web.config.template".
            var templateConfigFilePath = Path.Combine(_templateConfigFilesPath, configFileName + ".template");
            cancellationToken.ThrowIfCancellationRequested();

            if (!File.Exists(templateConfigFilePath))
            {
                throw new FileNotFoundException($"Configuration template file '{templateConfigFilePath}' does not exists.");
            }

            // The token is checked again after the existence test, so a cancellation that arrives
            // during the test stops the read before it starts.
            cancellationToken.ThrowIfCancellationRequested();
            // ConfigureAwait(false) keeps the continuation off any captured synchronization
            // context.
            var configFileContentTask = templateConfigFilePath.ReadAllTextAsync(Encoding.UTF8, cancellationToken).ConfigureAwait(false);
            return await configFileContentTask;
        }
    }
}

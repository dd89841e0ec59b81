using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;
using System.Xml.Xsl;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;

/// <summary>
/// Represents a repository for config file migration rules. 
/// </summary>
public class ConfigFileMigrationRuleRepository
{
    private readonly ILogger _logger;
    private readonly IEnumerable<ConfigFileMigrationParameter> _parameters;
    private readonly ConfigFileMigrationRuleMetadataParser _parser;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigFileMigrationRuleRepository"/> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="parameters">The defined parameters that can be circumvent by the migration rule and used to match the system environment.</param>
    /// <param name="currentS4Version">The current S4 version.</param>
    /// <exception cref="ArgumentNullException">Parameter <paramref name="logger"/> must not be null
    /// or
    /// Parameter <paramref name="parameters"/> must not be null.</exception>
    public ConfigFileMigrationRuleRepository(ILogger logger, IEnumerable<ConfigFileMigrationParameter> parameters, Version currentS4Version)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
        _parser = new ConfigFileMigrationRuleMetadataParser(currentS4Version);
    }

    /// <summary>
    /// Loads all configuration migration rules from given folder.
    /// </summary>
    /// <param name="filePath">The working folder path.</param>
    /// <param name="cancellationToken">The notification about cancellation.</param>
    /// <returns>List of found configuration migration file rules in operation folder.</returns>
    /// <exception cref="System.IO.FileFormatException">Thrown when a content of any file is not valid.</exception>
    /// <exception cref="OperationCanceledException"><paramref name="cancellationToken"/> has been canceled.</exception>
    /// <exception cref="DirectoryNotFoundException">Thrown when given folder path doesn't exists.</exception>
    /// <exception cref="FileNotFoundException">Thrown when any requested XSTL file missing in operation folder</exception>
    public async Task<IEnumerable<ConfigFileMigrationRule>> LoadConfigFileMigrationRulesAsync(string filePath, CancellationToken cancellationToken)
    {
        if (!Directory.Exists(filePath))
        {
            throw new DirectoryNotFoundException($"Cannot find directory '{filePath}'.");
        }

        List<ConfigFileMigrationRule> parsedRules = new();

        // Only top-level "*.xslt" files are picked up, and one unreadable, empty or uncompilable
        // file aborts the whole load, so callers never receive a partial rule list.
        foreach (string fileName in Directory.EnumerateFiles(filePath, "*.xslt", SearchOption.TopDirectoryOnly))
        {
            ConfigFileMigrationRule? rule = await LoadConfigFileMigrationRuleAsync(filePath, fileName, cancellationToken).ConfigureAwait(false);

            parsedRules.Add(rule);
        }

        return parsedRules;
    }

    /// <inheritdoc cref="LoadConfigFileMigrationRulesAsync"/>
    public async Task<ConfigFileMigrationRule?> LoadConfigFileMigrationRuleAsync(string filePath, string fileName, CancellationToken cancellationToken)
    {
        // If fileName is already rooted, Path.Combine returns it unchanged; the enumerated names
        // are full paths, so the folder prefix is dropped here.
        string configRuleFilePath = Path.Combine(filePath, fileName);
        string configRuleContent;

        try
        {
            cancellationToken.ThrowIfCancellationRequested();

            configRuleContent = await configRuleFilePath.ReadAllTextAsync(Encoding.UTF8, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Only the read is logged before rethrowing; format and XSLT compile errors further
            // down propagate without a log entry.
            _logger.Error($"Cannot load config file migration rule for file '{configRuleFilePath}'. Reason '{e.Message}'.");

            throw;
        }

        // Whitespace-only content counts as empty and is rejected before the metadata parser sees
        // it.
        if (string.IsNullOrWhiteSpace(configRuleContent))
        {
            throw new FileFormatException($"The config file migration rule content for file {configRuleFilePath} must not be empty.");
        }
            
        // Metadata is read from the raw text before compiling, so a rule with bad applies-to or
        // version data fails without the cost of building the transform.
        string appliesTo = _parser.GetApplyToConfigFileName(configRuleContent);
        Version version = _parser.GetRequiredVersion(configRuleContent);
            
        // Cancellation is checked again here because compiling the stylesheet is the most
        // expensive step and cannot itself be interrupted.
        cancellationToken.ThrowIfCancellationRequested();

        // The stylesheet is compiled from the in-memory text already read, so the file is opened
        // once and metadata and transform come from the same content.
        XPathDocument xPathDocument = new (new StringReader(configRuleContent));
        XslCompiledTransform xslTransform = new();

        xslTransform.Load(xPathDocument);

        // Every rule shares the same parameter collection passed to the constructor.
        return new ConfigFileMigrationRule(appliesTo, _parameters, version, xslTransform);
    }
}

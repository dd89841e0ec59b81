/*
 * Applies every file named log.config under the assembly's folder to the logger service, and
 * reapplies a file whenever LogConfigObserver invokes its callback. Each file is deserialized as
 * LogConfigV1, and each repo entry in it configures one logging repository whose output file name
 * gets the execution context as a suffix. Errors while reading or applying a file are logged as
 * warnings, not thrown.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Tools.Extensions.Modularity.ModuleLogging
{
    public class ModuleLoggerInitializer
    {
        private readonly ILoggerService _loggerService;
        private readonly IExecutionContext _executionContext;

        private readonly XmlSerializer _xmlSer;

        private readonly ILogger _logger;

        public ModuleLoggerInitializer(ILoggerService loggerService, IExecutionContext executionContext)
        {
            _loggerService = loggerService;
            _executionContext = executionContext;
            _logger = loggerService.GetLogger(GetType());
            // Built once and reused for every read and reload.
            _xmlSer = new XmlSerializer(typeof(LogConfigV1));
        }

        public void Initialize()
        {
            // AllDirectories also finds log.config files in nested subfolders.
            var logConfigFiles = Directory.GetFiles(Path.GetDirectoryName(GetType().Assembly.Location), "log.config", SearchOption.AllDirectories);

            for (var i = 0; i < logConfigFiles.Length; i++)
            {
                // Declared inside the loop body, so each callback captures its own file name
                // rather than the last one.
                var logConfigFileName = logConfigFiles[i];

                LogConfigObserver.Observe(
                    logConfigFileName,
                    () => UpdateLog(logConfigFileName));

                // Applies the file once now, without waiting for a change callback.
                UpdateLog(logConfigFileName);
            }
        }

        private void UpdateLog(string logConfigFileName)
        {
            // A deleted file is skipped silently, and no repository is changed.
            if (!File.Exists(logConfigFileName))
                return;

            try
            {
                using (var stream = File.OpenRead(logConfigFileName))
                {
                    var configV1 = (LogConfigV1)_xmlSer.Deserialize(stream);

                    foreach (var repo in configV1.Repos)
                    {
                        _logger.DebugFormat("Updating log repo {0}. Config file: {1}", repo.Name, logConfigFileName);

                        // For example, FileName "logs/app.log" with context "Worker" gives
                        // "logs/app_Worker.log".
                        var outputFile = Path.Combine(Path.GetDirectoryName(repo.FileName),
                            Path.GetFileNameWithoutExtension(repo.FileName) + "_" + _executionContext.ExecutionContext + Path.GetExtension(repo.FileName));

                        // The size is converted to bytes, so 10 MB becomes 10485760, and the level
                        // is mapped by its enum name.
                        _loggerService.ConfigureRepository(
                            repo.Name,
                            outputFile,
                            repo.MaxSizeRollBackups,
                            repo.MaximumFileSizeInMb * 1024 * 1024,
                            repo.WriteTrace,
                            (VelnoLin.Tools.Extensions.Logging.Contracts.LogLevel)Enum.Parse(typeof(VelnoLin.Tools.Extensions.Logging.Contracts.LogLevel), repo.MinLevel.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure stops processing of this file, so later repos in it are not
                // configured.
                _logger.Warn("Could not update module log configuration. Config file: " + logConfigFileName, ex);
            }
        }
    }
}

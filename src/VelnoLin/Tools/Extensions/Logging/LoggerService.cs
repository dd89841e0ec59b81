// ReSharper disable StyleCop.SA1201
namespace VelnoLin.Tools.Extensions.Logging
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using log4net.Core;
    using log4net.Layout;
    using log4net.Repository;
    using log4net.Repository.Hierarchy;

    using Log4net;

    using Contracts;

    using ILogger = Contracts.ILogger;

    /// <summary>
    /// logger service singelton to get the log4net logger
    /// </summary>
    public class LoggerService : ILoggerService
    {
        /// <summary>
        /// Name of the appender that must exist in the default log4net configuration. The directory
        /// of its file is the base for every repository that ConfigureRepository creates.
        /// </summary>
        private const string FenterixDefaultFileAppenderName = "FenterixDefaultFileAppender"; // is developer of dentalApplication responsibility to provide this default appender in its log4net configuration
        /// <summary>
        /// Layout for the appenders built here: date, logger name shortened to its last three
        /// segments and padded to 20, thread, level padded to 5, then the message.
        /// </summary>
        private const string ConversionPattern = "%date %-20logger{3} [%-2thread] %-5level - %message%newline";

        private static readonly LoggerService _instance;

        /// <summary>
        /// The static constructor creates the single instance when the type is first used, so the
        /// XML configuration is loaded once.
        /// </summary>
        static LoggerService()
        {
            _instance = new LoggerService();
        }

        /// <summary>
        /// Get the LoggerService
        /// </summary>
        /// <returns>singleton instance</returns>
        public static LoggerService GetInstance()
        {
            return _instance;
        }

        private LoggerService()
        {
            // We only load the configuration when the logger service is created.
            XmlConfigurator.Configure();
        }

        public ILogger GetLogger(string name)
        {
            return new LoggerAdapter(LogManager.GetLogger(name));
        }

        public ILogger GetLogger(Type type)
        {
            return new LoggerAdapter(LogManager.GetLogger(type));
        }

        /// <summary>
        /// The keyed overloads resolve the logger inside the repository named by repositoryKey,
        /// which is meant to be the key passed to ConfigureRepository.
        /// </summary>
        public ILogger GetLogger(string name, string repositoryKey)
        {
            return new LoggerAdapter(LogManager.GetLogger(repositoryKey, name));
        }

        public ILogger GetLogger(Type type, string repositoryKey)
        {
            return new LoggerAdapter(LogManager.GetLogger(repositoryKey, type));
        }

        /// <summary>
        /// Creates the repository for key, or resets it, and attaches a size-based rolling file
        /// under the default appender's directory. With the defaults, a file rolls at 5 * 1024 *
        /// 1024 = 5,242,880 bytes, and up to 100 backups are kept.
        /// </summary>
        public void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5 * 1024 * 1024, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug)
        {
            // cancel possible other parallel access
            lock (this)
            {
                // determine directory
                var outputDir = GetLoggerDefaultOutputDirectory();
                if (outputDir == null)
                {
                    // Without the default appender there is no base directory for the relative
                    // file name, so configuration stops here.
                    throw new Exception(
                        $"Repository creation can only work if there is a default file appender with name {FenterixDefaultFileAppenderName} configured in the log4net default configuration.");
                }

                // determine repository or create
                var repository = LogManager.GetAllRepositories().FirstOrDefault(loggerRepository => loggerRepository.Name == key);
                if (repository != null)
                {
                    // close all loggers and appenders
                    repository.Shutdown();
                }
                else
                {
                    repository = LogManager.CreateRepository(key);
                }

                // The cast assumes the repository is log4net's default Hierarchy type. Root and
                // Configured are only reachable through that type.
                var hierarchy = (Hierarchy)repository;

                // A static file name with the preserved extension means writing always goes to the
                // same name, and backups are numbered before the extension, for example app.log,
                // app.1.log, app.2.log.
                var appender = new RollingFileAppender
                {
                    File = Path.Combine(outputDir, relativeFileName),
                    AppendToFile = true,
                    RollingStyle = RollingFileAppender.RollingMode.Size,
                    MaxSizeRollBackups = maxSizeRollBackups,
                    MaxFileSize = maxFileSizeInByte,
                    StaticLogFileName = true,
                    Encoding = Encoding.UTF8,
                    PreserveLogFileNameExtension = true,
                    Layout = new PatternLayout(ConversionPattern)
                };

                // ActivateOptions must run after all properties are set and before the appender is
                // attached, so that the file is opened with these settings.
                appender.ActivateOptions();
                hierarchy.Root.AddAppender(appender);

                // optionally append to activated trace listeners if any
                if (appendToTrace)
                {
                    var traceAppender = new TraceAppender();
                    traceAppender.Layout = new PatternLayout(ConversionPattern);
                    traceAppender.ActivateOptions();
                    hierarchy.Root.AddAppender(traceAppender);
                }

                // The root level filters every logger in this repository; events below minLevel
                // are dropped.
                hierarchy.Root.Level = ToLog4Net(minLevel);
                hierarchy.Configured = true;
            }
        }

        /// <summary>
        /// Any value not listed, including Error itself, maps to Level.Error.
        /// </summary>
        private static Level ToLog4Net(LogLevel minLevel)
        {
            switch (minLevel)
            {
                case LogLevel.Warn:
                    return Level.Warn;
                case LogLevel.Info:
                    return Level.Info;
                case LogLevel.Debug:
                    return Level.Debug;
                case LogLevel.All:
                    return Level.All;

                default:
                    return Level.Error;
            }
        }

        /// <summary>
        /// Looks only at the default repository, not at keyed ones. It returns null when no file
        /// appender carries the expected name.
        /// </summary>
        public string GetLoggerDefaultOutputDirectory()
        {
            var fileAppenders = LogManager.GetRepository()
                    .GetAppenders()
                    .OfType<FileAppender>();

            var defaultFileAppender = fileAppenders.FirstOrDefault(fileAppender => fileAppender.Name == FenterixDefaultFileAppenderName);

            if (defaultFileAppender != null)
            {
                return Path.GetDirectoryName(defaultFileAppender.File);
            }

            return null;
        }

        /// <summary>
        /// Moves the named file appender to outputDir while keeping its file name, for example
        /// logs/app.log with outputDir out gives out/app.log. It returns true at the first matching
        /// FileAppender. A same-named appender of another type is skipped, and false means no
        /// match.
        /// </summary>
        public bool SetLoggerOutputDirectory(string appenderName, string outputDir)
        {
            var allFileAppenders = LogManager.GetRepository().GetAppenders();
            foreach (var appender in allFileAppenders)
            {
                if (appender.Name == appenderName)
                {
                    var appenderFile = appender as FileAppender;
                    if (appenderFile != null)
                    {
                        var file = Path.GetFileName(appenderFile.File);
                        var newFileFullName = Path.Combine(outputDir, file);
                        appenderFile.File = newFileFullName;
                        // Re-activation makes the appender switch to the new path; changing File
                        // alone has no effect until then.
                        appenderFile.ActivateOptions();
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

using System;

namespace VelnoLin.Tools.Extensions.Logging.Contracts
{
    /// <summary>
    /// Levels are ordered from All to Error, and All is 0.
    /// </summary>
    public enum LogLevel
    {
        All,
        Debug,
        Info,
        Warn,
        Error
    }

    public interface ILoggerService
    {
        ILogger GetLogger(string name);
        ILogger GetLogger(Type type);

        /// <summary>
        /// Retrieve logger with a non-default repository configuration.
        /// </summary>
        /// <param name="name">Logger name</param>
        /// <param name="repositoryKey">Repository key</param>
        ILogger GetLogger(string name, string repositoryKey);

        /// <summary>
        /// GetLogger(Type type, string repositoryKey)
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="repositoryKey">Repository Key</param>
        ILogger GetLogger(Type type, string repositoryKey);
        string GetLoggerDefaultOutputDirectory();
        /// <summary>
        /// By default up to 100 rolled backups are kept. Each file is 5242880 bytes, which is 5 ×
        /// 1024 × 1024, or 5 MiB.
        /// </summary>
        void ConfigureRepository(string key, string relativeFileName, int maxSizeRollBackups = 100, long maxFileSizeInByte = 5242880, bool appendToTrace = false, LogLevel minLevel = LogLevel.Debug);
        bool SetLoggerOutputDirectory(string loggerName, string outputDir);
    }
}

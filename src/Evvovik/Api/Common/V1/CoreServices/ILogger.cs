/*
 * Logging contract with Debug, Info, Warn and Error levels. Each level takes either format
 * arguments or an exception. A factory hands out loggers by name, optionally from a named
 * repository.
 */
using System;

namespace Evvovik.Api.Common.V1.CoreServices
{
  public interface ILogger
  {
    void Debug(string message, params object[] args);
    void Debug(string message, Exception exception);
    void Info(string message, Exception exception);
    void Info(string message, params object[] args);
    void Warn(string message, Exception exception);
    void Warn(string message, params object[] args);
    void Error(string message, Exception exception);
    void Error(string message, params object[] args);
  }

  public interface ILoggerFactory
  {
    ILogger GetLogger(string name);
    ILogger GetLogger(string name, string repositoryName);

  }
}

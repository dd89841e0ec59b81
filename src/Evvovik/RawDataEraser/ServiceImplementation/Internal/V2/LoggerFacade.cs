/*
 * Adapts the platform ILogger to the ILoggerFacade interface of the RawDataEraser API. Each call
 * is forwarded with its message and, where given, its exception, unchanged.
 */
using System;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.RawDataEraser.V2;

namespace Evvovik.RawDataEraser.ServiceImplementation.Internal.V2
{
  internal class LoggerFacade: ILoggerFacade
  {
    /// <summary>
    /// Supplied once at construction; Module creates it from the logger named RawDataEraserContext.
    /// </summary>
    private readonly ILogger _logger;

    public LoggerFacade(ILogger logger)
    {
      _logger = logger;
    }

    public void Debug(object message)
    {
      _logger.Debug(message);
    }

    public void Info(object message)
    {
      _logger.Info(message);
    }

    public void Warn(object message)
    {
      _logger.Warn(message);
    }

    public void Warn(object message, Exception exception)
    {
      _logger.Warn(message, exception);
    }

    public void Error(object message)
    {
      _logger.Error(message);
    }

    public void Error(object message, Exception exception)
    {
      _logger.Error(message, exception);
    }

  }
}

/*
 * Lets Prism log through the application's ILogger by mapping Prism's categories onto logger
 * levels; the priority argument is ignored.
 */
using System;
using Microsoft.Practices.Prism.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin
{
    public class LoggerAdapter : ILoggerFacade
    {
        private readonly ILogger _logger;

        public LoggerAdapter(ILogger logger)
        {
            if (logger == null)
            {
                // A null logger is rejected at construction, so Log never dereferences one.
                throw new FenterixMissingArgumentException(nameof(logger));
            }

            _logger = logger;
        }

        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Debug:
                    _logger.Debug(message);
                    break;
                case Category.Exception:
                    _logger.Error(message);
                    break;
                case Category.Warn:
                    _logger.Warn(message);
                    break;
                default:
                    // Category.Info, and any value outside the listed ones, is written at Info
                    // level.
                    _logger.Info(message);
                    break;
            }
        }
    }
}

/*
 * Hands out loggers from the logger service, wrapped in Logger, after asserting that each name
 * argument is neither null nor whitespace. Each call builds a new wrapper; whether the inner
 * logger is shared depends on the service.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Api.Common.V2.CoreServices;
using static VelnoLin.Infrastructure.Core.Assertions.Assertion;

namespace Evvovik.Api.Common.V2.Internal.CoreServices
{
    internal class LoggerFactory : ILoggerFactory
    {
        private readonly ILoggerService _loggerService;

        public LoggerFactory(ILoggerService loggerService)
        {
            _loggerService = loggerService;
        }

        public Api.Common.V2.CoreServices.ILogger GetLogger(string name)
        {
            NotNullOrWhiteSpace(name, () => name);
            return new Logger(_loggerService.GetLogger(name));
        }

        /// <summary>
        /// Both names are checked before the service is asked, so an invalid repository name never
        /// reaches it.
        /// </summary>
        public Api.Common.V2.CoreServices.ILogger GetLogger(string name, string repositoryName)
        {
            NotNullOrWhiteSpace(name, () => name);
            NotNullOrWhiteSpace(repositoryName, () => repositoryName);

            return new Logger(_loggerService.GetLogger(name, repositoryName));
        }
    }
}

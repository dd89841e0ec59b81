using VelnoLin.Tools.Extensions.Logging.Contracts;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenProcessingContracts;

namespace Evvovik.Business.Slida.SidexisExecutionLogic
{
    /// <summary>
    /// The token processors' messages in the program's log.
    /// </summary>
    public class TokenProcessingLogger : ITokenProcessingLogger
    {
        private readonly ILogger _logger;

        public TokenProcessingLogger(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
        }

        public void LogError(string message) => _logger.Error(message);

        public void LogWarn(string message) => _logger.Warn(message);

        public void LogInfo(string message) => _logger.Info(message);
    }
}

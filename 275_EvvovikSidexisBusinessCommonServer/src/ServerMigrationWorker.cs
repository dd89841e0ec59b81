using System;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Server;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Sidexis.Business.Common.Server
{
    /// <summary>
    /// Runs the server migrations that the API facades register: the synchronous part at once, on the thread that
    /// registers it, so the server starts only after it; the asynchronous part in the background, one registration
    /// after the other in the order they came.
    /// </summary>
    public class ServerMigrationWorker : IServerMigrationWorker
    {
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private Task _asyncMigrations = Task.FromResult(true);

        public ServerMigrationWorker(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(typeof(ServerMigrationWorker));
        }

        public void RegtisterMigration(Action migrateSync, Action migrateAsync)
        {
            migrateSync();

            lock (_lock)
            {
                _asyncMigrations = _asyncMigrations.ContinueWith(previous =>
                {
                    try
                    {
                        migrateAsync();
                    }
                    catch (Exception exception)
                    {
                        _logger.Error("Asynchronous server migration ended with errors.", exception);
                    }
                }, TaskScheduler.Default);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evvovik.Sidexis.Business.Common.Contracts.Server;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace Evvovik.Sidexis.Business.Common.Server
{
    /// <summary>
    /// Runs the server migrations that the API facades register, once the server serves the app services that the
    /// migrations call (<see cref="Run"/>): the synchronous part of each on the calling thread, so the server reports
    /// serving only after them; the asynchronous part in the background, one registration after the other in the order
    /// they came.
    /// </summary>
    public class ServerMigrationWorker : IServerMigrationWorker
    {
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private Task _asyncMigrations = Task.FromResult(true);
        private readonly List<Tuple<Action, Action>> _registered = new List<Tuple<Action, Action>>();

        public ServerMigrationWorker(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(typeof(ServerMigrationWorker));
        }

        public void RegtisterMigration(Action migrateSync, Action migrateAsync)
        {
            lock (_lock)
            {
                _registered.Add(Tuple.Create(migrateSync, migrateAsync));
            }
        }

        public void Run()
        {
            foreach (var (migrateSync, migrateAsync) in _registered)
            {
                migrateSync();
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

using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract.EventBridge
{
    /// <summary>
    /// Publishes received notifications as events of the event aggregator while it is started.
    /// </summary>
    public interface IEventBridge
    {
        /// <summary>
        /// Starts the bridge without waiting for it.
        /// </summary>
        void Start();

        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);
    }
}

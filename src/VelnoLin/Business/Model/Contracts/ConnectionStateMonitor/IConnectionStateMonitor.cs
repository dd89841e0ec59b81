/*
 * Declares a monitor that Start seeds with a state per ConnectionType and that reports a type's
 * current state. It also accepts data-integrity refresh requests tagged with a reason. Callers can
 * block, or await, until one connection or several reach given states.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Model.Contracts.Events;

namespace VelnoLin.Business.Model.Contracts.ConnectionStateMonitor
{
    public interface IConnectionStateMonitor
    {
        void Start(IDictionary<ConnectionType, ConnectionState> initialStates);
        ConnectionState GetConnectionState(ConnectionType connectionType);

        /// <summary>
        /// DataIntegrityRefreshTriggerReason is a flags enum, so one value can combine several
        /// reasons.
        /// </summary>
        void RequestDataIntegrityRefresh(DataIntegrityRefreshTriggerReason reason);

        Task WaitConnectionStateAsync(ConnectionType connectionType, ConnectionState connectionState, CancellationToken cancellationToken = default);
        void WaitConnectionState(ConnectionType connectionType, ConnectionState connectionState, CancellationToken cancellationToken = default);

        /// <summary>
        /// Each tuple pairs a connection type with a target state. ConnectionState is a flags enum,
        /// so a target may hold combined bits.
        /// </summary>
        Task WaitConnectionStatesAsync(IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> states, CancellationToken cancellationToken = default);
        void WaitConnectionStates(IEnumerable<(ConnectionType ConnectionType, ConnectionState ConnectionState)> states, CancellationToken cancellationToken = default);
    }
}

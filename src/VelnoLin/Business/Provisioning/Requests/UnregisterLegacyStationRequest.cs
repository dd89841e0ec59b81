/*
 * Immutable request naming a station to unregister in a given database and saying whether it is
 * the master station. It exposes these values through its unregistration contract, and the shared
 * extensions render them for logs.
 */
namespace VelnoLin.Business.Provisioning.Requests;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

public class UnregisterLegacyStationRequest :
    IActionRequest,
    IUnregisterLegacyStation
{
    private readonly DatabaseDescriptor databaseDescriptor;
    private readonly bool isMasterStation;
    private readonly string stationName;

    /// <summary>
    /// The parameters come in the order descriptor, name, master flag; each parameter is assigned
    /// to its field by name, so the field declaration order plays no part.
    /// </summary>
    public UnregisterLegacyStationRequest(DatabaseDescriptor databaseDescriptor, string stationName, bool isMasterStation)
    {
        this.databaseDescriptor = databaseDescriptor;
        this.stationName = stationName;
        this.isMasterStation = isMasterStation;
    }

    public DatabaseDescriptor DatabaseDescriptor => this.databaseDescriptor;

    public bool IsMasterStation => this.isMasterStation;

    public string StationName => this.stationName;

    public string ToLogMessageInternal()
    {
        // The cast binds the log overload for the unregistration contract interface.
        return LogMessageExtensions.ToLogMessageInternal((IUnregisterLegacyStation)this);
    }
}

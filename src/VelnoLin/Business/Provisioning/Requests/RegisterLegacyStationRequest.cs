/*
 * Carries the inputs for registering a legacy station through IRegisterLegacyStation: a database
 * descriptor, the station name, and a data path alongside a master data path. All four are fixed
 * at construction without checks.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using Contracts;

    using Extensions;

    using Infrastructure.DatabaseManagement.Contracts;

    using JobEngine.ActionSteps;

    public class RegisterLegacyStationRequest : IActionRequest, IRegisterLegacyStation {
        private readonly DatabaseDescriptor    _databaseDescriptor;
        private readonly string    _stationName;
        private readonly string    _dataPath;
        private readonly string    _masterDataPath;

        public RegisterLegacyStationRequest(DatabaseDescriptor databaseDescriptor, string stationName, string dataPath, string masterDataPath) {
            // Values are stored as given, so a null station name or path reaches the consumer
            // unchanged.
            this._databaseDescriptor = databaseDescriptor;
            this._stationName = stationName;
            this._dataPath = dataPath;
            this._masterDataPath = masterDataPath;
        }

        public DatabaseDescriptor DatabaseDescriptor => this._databaseDescriptor;

        public string StationName => this._stationName;

        public string DataPath => this._dataPath;

        public string MasterDataPath => this._masterDataPath;
        public string ToLogMessageInternal() {
            // The cast makes the call bind to the IRegisterLegacyStation overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((IRegisterLegacyStation)this);
        }
    }
}

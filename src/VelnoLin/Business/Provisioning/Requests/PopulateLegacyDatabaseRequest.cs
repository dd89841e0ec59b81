/*
 * Carries what a legacy database population step reads through IPopulateLegacyDatabase:
 * descriptors for a master and a target database, a script file path and name, and the fully
 * qualified instance and database names. All five values are set once in the constructor without
 * checks and are only read afterwards.
 */
namespace VelnoLin.Business.Provisioning.Requests {
    using Contracts;

    using Extensions;

    using Infrastructure.DatabaseManagement.Contracts;

    using JobEngine.ActionSteps;

    public class PopulateLegacyDatabaseRequest : IActionRequest, IPopulateLegacyDatabase {
        private readonly DatabaseDescriptor    _masterDatabaseDescriptor;
        private readonly DatabaseDescriptor    _targetDatabaseDescriptor;
        private readonly string    _scriptFilePathAndName;
        private readonly string    _fullyQualifiedInstanceName;
        private readonly string    _database;

        public PopulateLegacyDatabaseRequest(DatabaseDescriptor masterDatabaseDescriptor, DatabaseDescriptor targetDatabaseDescriptor, string   scriptFilePathAndName,
                                             string fullyQualifiedInstanceName, string database) {
            // No argument is checked here, so a null descriptor or an empty name is stored exactly
            // as given.
            this._masterDatabaseDescriptor = masterDatabaseDescriptor;
            this._targetDatabaseDescriptor = targetDatabaseDescriptor;
            this._scriptFilePathAndName = scriptFilePathAndName;
            this._fullyQualifiedInstanceName = fullyQualifiedInstanceName;
            this._database = database;
        }

        public DatabaseDescriptor MasterDatabaseDescriptor => this._masterDatabaseDescriptor;

        public DatabaseDescriptor TargetDatabaseDescriptor => this._targetDatabaseDescriptor;

        public string ScriptFilePathAndName => this._scriptFilePathAndName;

        public string FullyQualifiedInstanceName => this._fullyQualifiedInstanceName;

        public string Database => this._database;
        public string ToLogMessageInternal() {
            // The cast makes the call bind to the IPopulateLegacyDatabase overload of the log
            // formatter.
            return LogMessageExtensions.ToLogMessageInternal((IPopulateLegacyDatabase)this);
        }
    }
}

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Repräsentiert eine Anforderung, die serverseitige Datenbank zu validieren.
    /// </summary>
    public class DatabaseServerValidationRequest : TransitionRequest, IDatabaseServerValidation
    {
        #region Fields

        /// <summary>
        /// Backing fields; the constructor fills every one through its public property.
        /// </summary>
        private DatabaseDescriptor _masterDatabaseDescriptor;
        private int _desiredSqlServerPort;
        private List<string> _userAccountList;
        private Guid _packageId;
        private Guid _versionId;
        private bool _provisioningModeIsFirstInstall;
        private Guid _serverJobId;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of type <see cref="DatabaseServerValidationRequest"/>.
        /// </summary>
        /// <param name="stateData">The state data.</param>
        /// <param name="stepDescriptor">The step descriptor.</param>
        /// <param name="masterDatabaseDescriptor">The database descriptor.</param>
        /// <param name="desiredSqlServerPort"></param>
        /// <param name="userAccountList"></param>
        /// <param name="packageId">The package id.</param>
        /// <param name="versionId">The version id.</param>
        /// <param name="provisioningModeIsFirstInstall">Value indicating whether the provisioning mode is set to 'first install'.</param>
        /// <param name="serverJobId">The server job id.</param>
        public DatabaseServerValidationRequest(IStateData stateData, WizardStepDescriptor stepDescriptor, DatabaseDescriptor masterDatabaseDescriptor, int desiredSqlServerPort, List<string> userAccountList, Guid packageId, Guid versionId, bool provisioningModeIsFirstInstall, Guid serverJobId)
            : base(stateData, stepDescriptor)
        {
            // Perform request input value assertions
            masterDatabaseDescriptor.Assert();

            // Only a descriptor that reports IsMaster is accepted; any other database descriptor
            // fails here.
            Assertion.IsTrue(masterDatabaseDescriptor.IsMaster());

            // The account list must not be null, but it may be empty. No checks are made on the
            // port value or on the Guid arguments, so zero and Guid.Empty are stored as given.
            Assertion.NotNull(userAccountList, () => userAccountList);

            // Store local references
            MasterDatabaseDescriptor = masterDatabaseDescriptor;
            // Assignments go through the setters, which do not repeat the constructor assertions.
            // A later set can therefore store null or a non-master descriptor.
            DesiredSqlServerPort = desiredSqlServerPort;
            // The caller's list instance is stored, not a copy, so later changes by the caller
            // show up here.
            UserAccountList = userAccountList;
            PackageId = packageId;
            VersionId = versionId;
            ProvisioningModeIsFirstInstall = provisioningModeIsFirstInstall;
            ServerJobId = serverJobId;
        }

        #endregion

        /// <summary>
        /// Rufft den deklarierten Master-Datenbankdeskriptor ab oder legt diesen fest.
        /// </summary>
        public DatabaseDescriptor MasterDatabaseDescriptor
        {
            get => _masterDatabaseDescriptor;
            set => _masterDatabaseDescriptor = value;
        }

        /// <summary>
        /// Ruft den vorgesehenen SQL-Server-Port ab oder legt diesen fest.
        /// </summary>
        public int DesiredSqlServerPort
        {
            get => _desiredSqlServerPort;
            set => _desiredSqlServerPort = value;
        }

        /// <summary>
        /// Ruft die Liste anzuzeigender Benutzerkonten ab oder legt diese fest.
        /// </summary>
        public List<string> UserAccountList
        {
            get => _userAccountList;
            set => _userAccountList = value;
        }

        /// <summary>
        /// Ruft die eindeutige Repräsentation des Pakets ab oder legt diese fest.
        /// </summary>
        public Guid PackageId
        {
            get => _packageId;
            set => _packageId = value;
        }

        /// <summary>
        /// Ruft die eindeutige Repräsentation der Version ab oder legt diese fest.
        /// </summary>
        public Guid VersionId
        {
            get => _versionId;
            set => _versionId = value;
        }

        /// <summary>
        /// Ruft einen Wert ab, der angibt, dass im Paket-Auftrag beabsichtigt ist, ein Erst-Provisioning zu tätigen oder legt diesen fest.
        /// </summary>
        public bool ProvisioningModeIsFirstInstall
        {
            get => _provisioningModeIsFirstInstall;
            set => _provisioningModeIsFirstInstall = value;
        }

        /// <summary>
        /// Ruft die eindeutige Id des serverseitigen Provisioning-Jobs ab oder legt diese fest.
        /// </summary>
        public Guid ServerJobId
        {
            get => _serverJobId;
            set => _serverJobId = value;
        }

        /// <summary>
        /// Rufft eine Zeichenkettendarstellung der Instanz ab, die
        /// für die Ausgabe in den Logs vorgesehen ist.
        /// </summary>
        /// <returns>
        /// Eine Zeichenkettendarstellung der Instanz, die
        /// für die Ausgabe in den Logs vorgesehen ist.
        /// </returns>
        public override string ToLogMessageInternal()
        {
            // Delegates to the shared log formatting for this request type.
            return LogMessageExtensions.ToLogMessageInternal(this);
        }
    }

}

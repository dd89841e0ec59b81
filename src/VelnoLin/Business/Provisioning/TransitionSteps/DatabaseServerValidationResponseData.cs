using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Services.ProvisioningService.Contracts;
using System.Collections.Generic;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Repräsentiert die Antwortdaten zur Validierung der serverseitigen Datenbank.
    /// </summary>
    public class DatabaseServerValidationResponseData : TransitionResponseData
    {
        #region Fields

        /// <summary>
        /// Both lists are readonly and created in the constructor, so they are never null. Callers
        /// add items to them instead of replacing them.
        /// </summary>
        private readonly List<string> _invalidUserAccounts;
        private readonly List<ProvisioningJobDescriptor> _targetDatabaseAlreadyContainsProvisioningJobDescriptors;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of type <see cref="DatabaseServerValidationResponseData"/>
        /// </summary>
        /// <param name="request">The database server validation request.</param>
        public DatabaseServerValidationResponseData(ITransitionRequest request) : base((TransitionRequest)request)
        {
            // Starting empty means "no invalid accounts found" until a check adds entries.
            _invalidUserAccounts = new List<string>();
            // An empty list means no sign was found that the target database is already in use, as
            // the remarks on the property say.
            _targetDatabaseAlreadyContainsProvisioningJobDescriptors = new List<ProvisioningJobDescriptor>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ruft die Bezeichnung der angenommenen SQL-Server-Instanz ab oder legt diese fest
        /// </summary>
        public string ExpectedInstanceName { get; set; }

        /// <summary>
        /// Ruft einen Wert ab, der prüft ob eine integrierte Authentifizierung der Benutzer ab oder legt diese fest
        /// </summary>
        public bool IntegratedSecurityUsed { get; set; }

        /// <summary>
        /// Ruft die fehlerhafte SQL-Server-Instanz ab oder legt diese fest
        /// </summary>
        public string InvalidInstanceName { get; set; }

        /// <summary>
        /// Ruft die Liste der fehlerhaften Benutzerkonten ab
        /// </summary>
        public List<string> InvalidUserAccounts => _invalidUserAccounts;

        /// <summary>
        /// Ruft einen Boolischen-Wert ab, der anzeigt ob die SQL-Server überhaupt erreichbar ist ab oder legt diese fest
        /// </summary>
        public bool IsSqlServerReachable { get; set; }

        /// <summary>
        /// Ruft einen boolischen-Wert ab der prüft, ob die überprüfte Datenbank gültig ist, oder legt diese fest
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Ruft einen Wert ab, der prüft ob der angegebene Benutzer ein Sys-Admin ist oder legt diesen fest
        /// </summary>
        public bool SpecifiedUserIsSysAdmin { get; set; }

        /// <summary>
        /// Ruft die Liste der Provisioning-Job-Descriptoren ab, deren Zieldatenbank bereits das in Anspruch genommene Datenbankschema enthält or.
        /// </summary>
        /// <remarks>If the list is empty, there were no indicators for already consumed target database.</remarks>
        public List<ProvisioningJobDescriptor> TargetDatabaseAlreadyContainsProvisioningJobDescriptors =>
            _targetDatabaseAlreadyContainsProvisioningJobDescriptors;

        #endregion
    }
}

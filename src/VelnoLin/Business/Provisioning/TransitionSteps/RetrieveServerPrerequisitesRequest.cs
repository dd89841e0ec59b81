/*
 * Carries the inputs of the server prerequisites step of the server provisioning wizard. The
 * constructor copies the given URLs, ids, ports, names, credentials-related strings and media
 * shares into fields. The base TransitionRequest receives the state data and the step descriptor.
 * Every value is read back through a property, and three ports can be changed afterwards.
 * ToLogMessageInternal renders a summary of the values for logging.
 */
using System;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.StateData;
using VelnoLin.Business.Provisioning.WizardEngine;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// A transition request holding server connection, port and database values; it can be handed
    /// to code that works through IAdjustServerConfigurationFiles.
    /// </summary>
    [Obsolete("Belongs to legacy server provisioning wizard.")]
    public class RetrieveServerPrerequisitesRequest : TransitionRequest, IAdjustServerConfigurationFiles
    {
        private readonly int _appServiceSslPort;
        private readonly System.Version _currentS4Version;
        /// <summary>
        /// Not readonly, because the DatabasePort setter can replace the value after construction.
        /// </summary>
        private int _databasePort;
        private readonly string _dataServicesRootUrl;
        private readonly int _highSecuredAppServicesPort;
        private readonly string _installLocation;
        private readonly MediaShare _mediaShare;
        /// <summary>
        /// Writable for the same reason, through NonSslPort.
        /// </summary>
        private int _nonSslPort;
        private readonly Guid _packageId;
        /// <summary>
        /// Embedded in the log message through its string form.
        /// </summary>
        private readonly DatabaseDescriptor _probingDatabaseDescriptor;
        private readonly string _rabbitMqServerName;
        private readonly int _rabbitMqServicePort;
        private readonly int _securedDataServicesPort;
        private readonly MediaShare _secureMediaShare;
        private readonly string _sidexisServerName;
        private readonly string _sqlServerName;
        private readonly string _sqlConnectionString;
        private readonly string _sqlAdminConnectionString;
        private readonly UserCredentials _impersonationUserCredentials;
        private readonly string _serviceName;
        /// <summary>
        /// Writable through SslPort; the other ports are fixed once constructed.
        /// </summary>
        private int _sslPort;
        private readonly Guid _versionId;
        private readonly DateTime _wizardStartTimeStamp;
        /// <summary>
        /// Held as a plain string and exposed by XgDatabasePassword, but left out of
        /// ToLogMessageInternal, which shows only the user.
        /// </summary>
        private readonly string _xgDatabasePassword;
        private readonly string _xgDatabaseUser;

        /// <summary>
        /// Stores every argument exactly as given, with no null or range checks. Null URLs or names
        /// and any int value, including zero or negative ports, are accepted.
        /// </summary>
        public RetrieveServerPrerequisitesRequest(IStateData stateData, WizardStepDescriptor stepDescriptor, string dataServicesRootUrl, Guid packageId, Guid versionId, System.Version currentS4Version, string installLocation, int databasePort, int sslPort, int appServiceSslPort, int nonSslPort, int securedDataServicesPort, int highSecuredAppServicesPort, int rabbitMqServicePort, string rabbitMqServerName, DatabaseDescriptor probingDatabaseDescriptor, string serviceName, string xgDatabaseUser, string xgDatabasePassword, DateTime wizardStartTimeStamp, MediaShare mediaShare, MediaShare secureMediaShare)
            : base(stateData, stepDescriptor)
        {
            _dataServicesRootUrl = dataServicesRootUrl;
            _packageId = packageId;
            _versionId = versionId;
            _currentS4Version = currentS4Version;
            _installLocation = installLocation;
            // The four ports below are the only values a caller may change after construction,
            // through their setters.
            _databasePort = databasePort;
            _sslPort = sslPort;
            _appServiceSslPort = appServiceSslPort;
            _nonSslPort = nonSslPort;
            _securedDataServicesPort = securedDataServicesPort;
            _highSecuredAppServicesPort = highSecuredAppServicesPort;
            _rabbitMqServicePort = rabbitMqServicePort;
            _rabbitMqServerName = rabbitMqServerName;
            _probingDatabaseDescriptor = probingDatabaseDescriptor;
            _serviceName = serviceName;
            _xgDatabaseUser = xgDatabaseUser;
            _xgDatabasePassword = xgDatabasePassword;
            _wizardStartTimeStamp = wizardStartTimeStamp;
            _mediaShare = mediaShare;
            _secureMediaShare = secureMediaShare;
        }

        public int AppServiceSslPort
        {
            get
            {
                return _appServiceSslPort;
            }
        }

        public System.Version CurrentS4Version
        {
            get
            {
                return _currentS4Version;
            }
        }

        /// <summary>
        /// Readers, including the log message, always see the latest value set here, not the one
        /// passed to the constructor.
        /// </summary>
        public int DatabasePort
        {
            get
            {
                return _databasePort;
            }
            set
            {
                _databasePort = value;
            }
        }

        public string DataServicesRootUrl
        {
            get
            {
                return _dataServicesRootUrl;
            }
        }

        public int HighSecuredAppServicesPort
        {
            get
            {
                return _highSecuredAppServicesPort;
            }
        }

        public string InstallLocation
        {
            get
            {
                return _installLocation;
            }
        }

        public MediaShare MediaShare
        {
            get
            {
                return _mediaShare;
            }
        }

        /// <summary>
        /// Settable like DatabasePort; a change shows up in any later log message.
        /// </summary>
        public int NonSslPort
        {
            get
            {
                return _nonSslPort;
            }
            set
            {
                _nonSslPort = value;
            }
        }

        public Guid PackageId
        {
            get
            {
                return _packageId;
            }
        }

        public DatabaseDescriptor ProbingDatabaseDescriptor
        {
            get
            {
                return _probingDatabaseDescriptor;
            }
        }

        public string RabbitMqServerName
        {
            get
            {
                return _rabbitMqServerName;
            }
        }

        public int RabbitMqServicePort
        {
            get
            {
                return _rabbitMqServicePort;
            }
        }

        public int SecuredDataServicesPort
        {
            get
            {
                return _securedDataServicesPort;
            }
        }

        public MediaShare SecureMediaShare
        {
            get
            {
                return _secureMediaShare;
            }
        }

        public string SidexisServerName
        {
            get
            {
                return _sidexisServerName;
            }
        }

        public string SqlServerName
        {
            get
            {
                return _sqlServerName;
            }
        }

        public string SqlConnectionString
        {
            get
            {
                return _sqlConnectionString;
            }
        }

        public string SqlAdminConnectionString
        {
            get
            {
                return _sqlAdminConnectionString;
            }
        }

        public UserCredentials ImpersonationUserCredentials
        {
            get
            {
                return _impersonationUserCredentials;
            }
        }

        public string ServiceName
        {
            get
            {
                return _serviceName;
            }
        }

        /// <summary>
        /// Settable like DatabasePort and NonSslPort.
        /// </summary>
        public int SslPort
        {
            get
            {
                return _sslPort;
            }
            set
            {
                _sslPort = value;
            }
        }

        public Guid VersionId
        {
            get
            {
                return _versionId;
            }
        }

        public DateTime WizardStartTimeStamp
        {
            get
            {
                return _wizardStartTimeStamp;
            }
        }

        /// <summary>
        /// Returned unchanged; nothing in this class masks or encodes it.
        /// </summary>
        public string XgDatabasePassword
        {
            get
            {
                return _xgDatabasePassword;
            }
        }

        public string XgDatabaseUser
        {
            get
            {
                return _xgDatabaseUser;
            }
        }

        /// <summary>
        /// Reads the properties at call time, so ports changed through the setters appear with
        /// their new values. The database descriptor is inserted through its string form, and a
        /// null descriptor leaves an empty gap. The password, media shares, timestamp, current S4
        /// version and RabbitMq values are not included.
        /// </summary>
        public override string ToLogMessageInternal() =>
            $"Data services root URL: '{DataServicesRootUrl}'. Package id: '{PackageId}'. Version id: '{VersionId}'. Install location: '{InstallLocation}'. Database port: '{DatabasePort}'. SSL port: '{SslPort}'. App Service SSL port: '{AppServiceSslPort}'. Non-SSL Port: '{NonSslPort}'. Secured data services port: '{SecuredDataServicesPort}'. High secured app services port: '{HighSecuredAppServicesPort}'.  Service name: '{ServiceName}'. {ProbingDatabaseDescriptor} XG database user: '{XgDatabaseUser}'.";
    }
}

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    using System;
    using JobEngine.TransitionSteps;
    using Model;
    using Validators;
    using Contracts;

    /// <summary>
    /// The retrieve client prerequisites request.
    /// </summary>
    public class RetrieveClientPrerequisitesRequest : TransitionRequest, IAdjustClientConfigurationFiles
    {
        #region Private Fields

        /// <summary>
        /// Package, version, shares, install location and server name are readonly and exposed only
        /// through getters, so they never change after construction.
        /// </summary>
        private readonly Guid packageId;

        private readonly Guid versionId;

        private readonly Version currentS4Version;

        private readonly string clientMachineName;

        private readonly MediaShare mediaShare;

        private readonly MediaShare secureMediaShare;

        private readonly string installLocation;

        private readonly string sidexisServerName;

        /// <summary>
        /// The port fields and the RabbitMq server name are not readonly and have public setters,
        /// so they can be overwritten after the request is built.
        /// </summary>
        private int sslPort;

        private int nonSslPort;

        private int appServiceSslPort;

        private int securedDataServicesPort;

        private int highSecuredAppServicesPort;

        private string rabbitMqServerName;

        /// <summary>
        /// Unlike the server name, the RabbitMq port is readonly and has no setter.
        /// </summary>
        private readonly int rabbitMqServicePort;

        private readonly DateTime wizardStartTimeStamp;
        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the package id.
        /// </summary>
        public Guid PackageId
        {
            get { return this.packageId; }
        }

        /// <summary>
        /// Gets the version id.
        /// </summary>
        public Guid VersionId
        {
            get { return this.versionId; }
        }

        /// <summary>
        /// Gets the current S4 version.
        /// </summary>
        public Version CurrentS4Version
        {
            get { return this.currentS4Version; }
        }

        /// <summary>
        /// Gets the client machine name.
        /// </summary>
        public string ClientMachineName
        {
            get { return this.clientMachineName; }
        }

        /// <summary>
        /// Gets the media share.
        /// </summary>
        public MediaShare MediaShare
        {
            get { return this.mediaShare; }
        }

        /// <summary>
        /// Gets the secure media share.
        /// </summary>
        public MediaShare SecureMediaShare
        {
            get { return this.secureMediaShare; }
        }

        /// <summary>
        /// Gets the install location.
        /// </summary>
        public string InstallLocation
        {
            get { return this.installLocation; }
        }

        /// <summary>
        /// Gets the sidexis server name.
        /// </summary>
        public string SidexisServerName
        {
            get { return this.sidexisServerName; }
        }

        /// <summary>
        /// Gets or sets the ssl port.
        /// </summary>
        public int SslPort
        {
            get
            {
                return this.sslPort;
            }

            set
            {
                this.sslPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the non ssl port.
        /// </summary>
        public int NonSslPort
        {
            get
            {
                return this.nonSslPort;
            }

            set
            {
                this.nonSslPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the app service ssl port.
        /// </summary>
        public int AppServiceSslPort
        {
            get
            {
                return this.appServiceSslPort;
            }

            set
            {
                this.appServiceSslPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the secured data services port.
        /// </summary>
        public int SecuredDataServicesPort
        {
            get
            {
                return this.securedDataServicesPort;
            }

            set
            {
                this.securedDataServicesPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the high secured app services port.
        /// </summary>
        public int HighSecuredAppServicesPort
        {
            get
            {
                return this.highSecuredAppServicesPort;
            }

            set
            {
                this.highSecuredAppServicesPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the RabbitMq server name.
        /// </summary>
        public string RabbitMqServerName
        {
            get
            {
                return this.rabbitMqServerName;
            }

            set
            {
                this.rabbitMqServerName = value;
            }
        }

        /// <summary>
        /// Gets the RabbitMq service port.
        /// </summary>
        public int RabbitMqServicePort
        {
            get
            {
                return this.rabbitMqServicePort;
            }
        }

        /// <summary>
        /// Gets the wizard start timeStamp.
        /// </summary>
        public DateTime WizardStartTimeStamp
        {
            get
            {
                return this.wizardStartTimeStamp;
            }
        }
        #endregion

        /// <summary>
        /// Gets log message for request.
        /// </summary>
        /// <returns>Returns log message as string.</returns>
        public override string ToLogMessageInternal()
        {
            // The log message leaves out the non-SSL port, the shares, the server names, the
            // RabbitMq settings and the timestamp. Placeholder 7 sits inside quotes with a leading
            // space, so port 443 prints as ' 443.'.
            return string.Format("Package id: '{0}'. Version id: '{1}'. Client machine name: '{2}'. Install location: '{3}'. SSl port: '{4}'. App Service SSl port: '{5}'. Secured data services port: '{6}'. High secured app services port: ' {7}.'", this.PackageId, this.VersionId, this.ClientMachineName, this.InstallLocation, this.SslPort, this.AppServiceSslPort, this.SecuredDataServicesPort, this.HighSecuredAppServicesPort);
        }
    }
}

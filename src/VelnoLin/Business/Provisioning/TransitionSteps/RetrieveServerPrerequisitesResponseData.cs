#pragma warning disable
using System;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
    using VelnoLin.Infrastructure.Advanced.OdbcManagement;

    /// <summary class="technote">
    /// <para> Extensions for retrieve server prerequisites response data.</para>
    /// </summary>
    public static class RetrieveServerPrerequisitesResponseDataExtensions
    {
        /// <summary class="technote">Assert.</summary>
        /// <param name="responseData">Response data.</param>
        public static void Assert(this RetrieveServerPrerequisitesResponseData responseData)
        {
            // Checked first so the base transition checks below never receive a null instance.
            Assertion.NotNull(responseData, () => responseData);

            TransitionResponseDataExtensions.Assert(responseData);

            // The setup source is the only field this class requires; every other property may
            // still be null after a valid response.
            Assertion.NotNullOrWhiteSpace(responseData.ServerSetupSource, () => responseData.ServerSetupSource);
        }
    }

    /// <summary class="technote">
    /// Retrieve server prerequisites response data
    /// </summary>
    public class RetrieveServerPrerequisitesResponseData : TransitionResponseData
    {
        /// <summary>
        /// The fields mirror the public properties one to one, and the accessors neither validate
        /// nor convert values.
        /// </summary>
        private string serverSetupSource;
        /// <summary>
        /// Null means the check did not produce an answer, which is separate from false.
        /// </summary>
        private bool? serviceIsInstalled;
        /// <summary>
        /// This result is kept apart from the job descriptor, so a null descriptor can be told
        /// apart from a failed detection.
        /// </summary>
        private bool? serverProvisioningStatusDetectionSucceeded;
        /// <summary>
        /// MigrationStatus is only meaningful when this is true; null means the detection result
        /// was never recorded.
        /// </summary>
        private bool? migrationStatusDetectionSucceeded;
        private EnvironmentDescriptor environmentDescriptor;
        private ProvisioningJobDescriptor serverProvisioningJobDescriptor;
        /// <summary>
        /// Nullable so that "no status was found" stays distinct from any defined member of the
        /// enum.
        /// </summary>
        private MigrationStatus? migrationStatus;
        /// <summary>
        /// Not checked by Assert, so consumers must handle null when no fallback instance was
        /// found.
        /// </summary>
        private DatabaseDescriptor fallbackServerInstanceDescriptor;
        private MsiProduct installedXg;
        private MsiProduct installedS4;
        /// <summary>
        /// Stored as a Guid and not as an MsiProduct, unlike InstalledS4 and InstalledXg.
        /// </summary>
        private Guid? previouslyInstalledS4;
        private string masterDataPathXg;
        /// <summary>
        /// May be null when no data source was recorded, because Assert does not require it.
        /// </summary>
        private SqlServerDatasourceDescriptor xgOdbcDescriptor;

        public RetrieveServerPrerequisitesResponseData(TransitionRequest request)
            : base(request)
        {
        }

        /// <summary>
        /// Gets or sets the server setup source
        /// </summary>
        public string ServerSetupSource
        {
            get
            {
                return this.serverSetupSource;
            }
            set
            {
                this.serverSetupSource = value;
            }
        }
        /// <summary>
        /// Gets or sets the value indicating wether a service of the given name is already installed
        /// </summary>
        public bool? ServiceIsInstalled
        {
            get
            {
                return this.serviceIsInstalled;
            }
            set
            {
                // Set to null to mean unknown; do not default it to false.
                this.serviceIsInstalled = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the server provisioning status detection succeeded.
        /// </summary>
        public bool? ServerProvisioningStatusDetectionSucceeded
        {
            get
            {
                return this.serverProvisioningStatusDetectionSucceeded;
            }
            set
            {
                this.serverProvisioningStatusDetectionSucceeded = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the migration status detection succeeded.
        /// </summary>
        public bool? MigrationStatusDetectionSucceeded
        {
            get
            {
                return this.migrationStatusDetectionSucceeded;
            }
            set
            {
                this.migrationStatusDetectionSucceeded = value;
            }
        }

        /// <summary>
        /// Gets or sets the current environment descriptor.
        /// </summary>
        /// <value>
        /// The current environment descriptor.
        /// </value>
        public EnvironmentDescriptor EnvironmentDescriptor
        {
            get
            {
                return this.environmentDescriptor;
            }
            set
            {
                this.environmentDescriptor = value;
            }
        }

        /// <summary>
        /// Gets or sets the server provisioning job descriptor.
        /// </summary>
        /// <value>
        /// The server provisioning job descriptor.
        /// </value>
        public ProvisioningJobDescriptor ServerProvisioningJobDescriptor
        {
            get
            {
                return this.serverProvisioningJobDescriptor;
            }
            set
            {
                this.serverProvisioningJobDescriptor = value;
            }
        }

        /// <summary>
        /// Gets or sets the migration status.
        /// </summary>
        /// <value>
        /// The migration status.
        /// </value>
        public MigrationStatus? MigrationStatus
        {
            get
            {
                return this.migrationStatus;
            }
            set
            {
                this.migrationStatus = value;
            }
        }

        /// <summary>
        /// Gets or sets the descriptor of the fallback server instance.
        /// </summary>
        /// <value>
        /// The descriptor of the fallback server instance.
        /// </value>
        public DatabaseDescriptor FallbackServerInstanceDescriptor
        {
            get
            {
                return this.fallbackServerInstanceDescriptor;
            }
            set
            {
                // Assigned as given, with no null check, because Assert requires only
                // ServerSetupSource.
                this.fallbackServerInstanceDescriptor = value;
            }
        }

        /// <summary>
        /// Gets or sets the installed Xg.
        /// </summary>
        /// <value>
        /// The installed Xg.
        /// </value>
        public MsiProduct InstalledXg
        {
            get
            {
                return this.installedXg;
            }
            set
            {
                this.installedXg = value;
            }
        }

        /// <summary>
        /// Gets or sets the installed S4.
        /// </summary>
        /// <value>
        /// The installed S4.
        /// </value>
        public MsiProduct InstalledS4
        {
            get
            {
                return this.installedS4;
            }
            set
            {
                this.installedS4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the previously installed s4.
        /// </summary>
        /// <value>
        /// The previously installed s4.
        /// </value>
        public Guid? PreviouslyInstalledS4
        {
            get
            {
                return this.previouslyInstalledS4;
            }
            set
            {
                // Null means no earlier S4 was recorded, which is separate from Guid.Empty.
                this.previouslyInstalledS4 = value;
            }
        }

        /// <summary>
        /// Gets or sets the Master data path XG.
        /// </summary>
        /// <value>
        /// The Master data path XG.
        /// </value>
        public string MasterDataPathXg
        {
            get
            {
                return this.masterDataPathXg;
            }
            set
            {
                // Stored unchanged, so any path format rules have to be applied by the code that
                // reads it.
                this.masterDataPathXg = value;
            }
        }

        /// <summary>
        /// Gets or sets the Xg odbc descriptor.
        /// </summary>
        /// <value>
        /// The Xg odbc descriptor.
        /// </value>
        public SqlServerDatasourceDescriptor XgOdbcDescriptor
        {
            get
            {
                return this.xgOdbcDescriptor;
            }
            set
            {
                this.xgOdbcDescriptor = value;
            }
        }
    }
}

/*
 * Carries the results of a prerequisite-retrieval transition step as settable properties, built on
 * a TransitionRequest, plus an Assert extension that checks the result before use. The constructor
 * starts every property except MigrationStatus at null. A step then fills in what it found. Assert
 * demands only the base data, a non-blank data services root URL and a server provisioning job
 * descriptor, so every other property may still be null after it passes.
 */
using System;

using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveClientPrerequisitesResponseData : TransitionResponseData
    {
        #region Constructors

        /// <summary>
        /// The request goes to the base class. Each property set here starts at null, so a consumer
        /// can tell a value the step never filled from one it did. MigrationStatus is not assigned
        /// and keeps its field default.
        /// </summary>
        public RetrieveClientPrerequisitesResponseData(TransitionRequest request)
            : base(request)
        {
            DataServicesRootUrl = null;
            ServerProvisioningStatusDetectionSucceeded = null;
            ClientProvisioningStatusDetectionSucceeded = null;
            MigrationStatusDetectionSucceeded = null;
            EnvironmentDescriptor = null;
            ServerProvisioningJobDescriptor = null;
            ClientProvisioningJobDescriptor = null;
            InstalledXg = null;
            InstalledS4 = null;
            PreviouslyInstalledS4 = null;
        }

        #endregion

        #region public properties.

        string dataServicesRootUrl;

        public string DataServicesRootUrl
        {
            get
            {
                return dataServicesRootUrl;
            }
            set
            {
                dataServicesRootUrl = value;
            }
        }

        /// <summary>
        /// Three-state flag: null means no outcome was recorded, which differs from an explicit
        /// false. The client and migration flags below follow the same pattern.
        /// </summary>
        bool? serverProvisioningStatusDetectionSucceeded;

        public bool? ServerProvisioningStatusDetectionSucceeded
        {
            get
            {
                return serverProvisioningStatusDetectionSucceeded;
            }
            set
            {
                serverProvisioningStatusDetectionSucceeded = value;
            }
        }

        bool? clientProvisioningStatusDetectionSucceeded;

        public bool? ClientProvisioningStatusDetectionSucceeded
        {
            get
            {
                return clientProvisioningStatusDetectionSucceeded;
            }
            set
            {
                clientProvisioningStatusDetectionSucceeded = value;
            }
        }

        bool? migrationStatusDetectionSucceeded;

        public bool? MigrationStatusDetectionSucceeded
        {
            get
            {
                return migrationStatusDetectionSucceeded;
            }
            set
            {
                migrationStatusDetectionSucceeded = value;
            }
        }

        EnvironmentDescriptor environmentDescriptor;

        public EnvironmentDescriptor EnvironmentDescriptor
        {
            get
            {
                return environmentDescriptor;
            }
            set
            {
                environmentDescriptor = value;
            }
        }

        ProvisioningJobDescriptor serverProvisioningJobDescriptor;

        public ProvisioningJobDescriptor ServerProvisioningJobDescriptor
        {
            get
            {
                return serverProvisioningJobDescriptor;
            }
            set
            {
                serverProvisioningJobDescriptor = value;
            }
        }

        ProvisioningJobDescriptor clientProvisioningJobDescriptor;

        public ProvisioningJobDescriptor ClientProvisioningJobDescriptor
        {
            get
            {
                return clientProvisioningJobDescriptor;
            }
            set
            {
                clientProvisioningJobDescriptor = value;
            }
        }

        /// <summary>
        /// The only property the constructor leaves alone, so before any set it holds
        /// default(MigrationStatus) rather than an explicit null.
        /// </summary>
        MigrationStatus migrationStatus;

        public MigrationStatus MigrationStatus
        {
            get
            {
                return migrationStatus;
            }
            set
            {
                migrationStatus = value;
            }
        }

        MsiProduct installedXg;

        public MsiProduct InstalledXg
        {
            get
            {
                return installedXg;
            }
            set
            {
                installedXg = value;
            }
        }

        MsiProduct installedS4;

        public MsiProduct InstalledS4
        {
            get
            {
                return installedS4;
            }
            set
            {
                installedS4 = value;
            }
        }

        /// <summary>
        /// Unlike InstalledS4, which holds a whole MsiProduct, this stores only a Guid. It is null
        /// when no value was recorded.
        /// </summary>
        Guid? previouslyInstalledS4;

        public Guid? PreviouslyInstalledS4
        {
            get
            {
                return previouslyInstalledS4;
            }
            set
            {
                previouslyInstalledS4 = value;
            }
        }


        #endregion
    }

    public static class RetrieveClientPrerequisitesResponseDataExtensions
    {
        #region public methods.

        /// <summary>
        /// Validates the response in order: the instance itself, then the base transition data,
        /// then the two fields this step's consumers require. The checks are left to the Assertion
        /// helpers.
        /// </summary>
        public static void Assert(this RetrieveClientPrerequisitesResponseData responseData)
        {
            Assertion.NotNull(responseData, () => responseData);

            // Called as a plain static method on purpose. Writing responseData.Assert() here would
            // bind to this more specific overload and recurse forever.
            TransitionResponseDataExtensions.Assert(responseData);

            // A null, empty or whitespace-only URL is rejected, so a string such as "   " does not
            // pass.
            Assertion.NotNullOrWhiteSpace(responseData.DataServicesRootUrl, () => responseData.DataServicesRootUrl);

            // Only the server descriptor is required. ClientProvisioningJobDescriptor,
            // EnvironmentDescriptor and the installed products are not checked and may be null.
            Assertion.NotNull(responseData.ServerProvisioningJobDescriptor, () => responseData.ServerProvisioningJobDescriptor);
        }

        #endregion
    }
}

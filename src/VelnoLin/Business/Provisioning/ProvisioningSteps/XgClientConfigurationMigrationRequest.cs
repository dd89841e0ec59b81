using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Represents a request for executing XG client configuration migration.
    /// </summary>
    public class XgClientConfigurationMigrationRequest : IActionRequest, IXgClientConfigurationMigration
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XgClientConfigurationMigrationRequest"/> class.
        /// </summary>
        /// <param name="installLocation">
        /// Installation location of Setup Management.
        /// </param>
        /// <param name="newSidexisPath">
        /// Path of new Sidexis program.
        /// </param>
        /// <param name="oldSidexisPath">
        /// Path of old Sidexis program.
        /// </param>
        /// <param name="pdataPath">
        /// PData path.
        /// </param>
        /// <param name="legacyDatabaseDescriptor">
        /// Legacy SQL server descriptor.
        /// </param>
        public XgClientConfigurationMigrationRequest(string installLocation, string newSidexisPath, string oldSidexisPath, string pdataPath,DatabaseDescriptor legacyDatabaseDescriptor)
        {
            // The tool path is derived from the install folder, e.g. "C:\\SM" gives
            // "C:\\SM\\ConfigMigration.exe". A null installLocation makes Path.Combine throw
            // ArgumentNullException.
            this.MigrationTool = Path.Combine(installLocation, "ConfigMigration.exe");
            // Trailing backslashes are stripped, so "C:\\Sidexis\\" becomes "C:\\Sidexis"; a null
            // path throws NullReferenceException here, before Assert runs.
            this.NewSidexisPath = newSidexisPath.TrimEnd('\\');
            this.OldSidexisPath = oldSidexisPath.TrimEnd('\\');
            this.PdataPath = pdataPath.TrimEnd('\\');           
            this.LegacyDatabaseDescriptor = legacyDatabaseDescriptor;            
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a migration assembly path.
        /// </summary>
        public string MigrationTool { get; private set; }

        /// <summary>
        /// Gets pdata path.
        /// </summary>
        public string PdataPath { get; private set; }

        /// <summary>
        /// Gets new Sidexis path.
        /// </summary>
        public string NewSidexisPath { get; private set; }

        /// <summary>
        /// Gets old Sidexis path.
        /// </summary>
        public string OldSidexisPath { get; private set; }      

        /// <summary>
        /// Gets legacy SQL server descriptor
        /// </summary>
        public DatabaseDescriptor LegacyDatabaseDescriptor { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            // The legacy descriptor is appended via its ToString, so whatever that method prints
            // goes into the log.
            return
                $"Migration tool: '{this.MigrationTool}'. PDATA path: '{this.PdataPath}'. New Sidexis path: '{this.NewSidexisPath}'. Old Sidexis path: '{this.OldSidexisPath}'. {this.LegacyDatabaseDescriptor}";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for XG client configuration migration request.
    /// </summary>
    public static class XgClientConfigurationMigrationRequestExtensions
    {
        /// <summary>
        /// Asserts whether request content is valid.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this XgClientConfigurationMigrationRequest request)
        {
            Assertion.NotNull(request, () => request);
            // The tool must exist on disk, so a missing executable fails validation rather than
            // failing when the migration process is started.
            Assertion.IsTrue(File.Exists(request.MigrationTool), $"'{request.MigrationTool}' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.NewSidexisPath, () => request.NewSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.OldSidexisPath, () => request.OldSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.PdataPath, () => request.PdataPath);
            // A null legacy descriptor reaches its own Assert as the extension target instead of a
            // NotNull check here.
            request.LegacyDatabaseDescriptor.Assert();
        }
    }
}

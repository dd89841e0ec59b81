namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Represents a request for executing XG server configuration migration.
    /// </summary>
    public class XgServerConfigurationMigrationRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="XgServerConfigurationMigrationRequest"/> class.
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
        /// <param name="xgDatabaseUser">
        /// SQL user for XG database.
        /// </param>
        /// <param name="xgDatabasePassword">
        /// SQL user password for XG database.
        /// </param>
        public XgServerConfigurationMigrationRequest(string installLocation, string newSidexisPath, string oldSidexisPath, string xgDatabaseUser, string xgDatabasePassword)
        {
            // The tool path is derived as in the client migration, e.g. "D:\\Setup" gives
            // "D:\\Setup\\ConfigMigration.exe"; a null location throws.
            this.MigrationTool = Path.Combine(installLocation, "ConfigMigration.exe");
            // Trailing backslashes are removed, e.g. "C:\\Old\\\\" becomes "C:\\Old"; null paths
            // throw here.
            this.NewSidexisPath = newSidexisPath.TrimEnd('\\');
            this.OldSidexisPath = oldSidexisPath.TrimEnd('\\');
            this.XgDatabaseUser = xgDatabaseUser;
            this.XgDatabasePassword = xgDatabasePassword;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a migration assembly path.
        /// </summary>
        public string MigrationTool { get; private set; }

        /// <summary>
        /// Gets new Sidexis path.
        /// </summary>
        public string NewSidexisPath { get; private set; }

        /// <summary>
        /// Gets old Sidexis path.
        /// </summary>
        public string OldSidexisPath { get; private set; }

        /// <summary>
        /// Gets the SQL user for XG database.
        /// </summary>
        public string XgDatabaseUser { get; private set; }

        /// <summary>
        /// Gets the SQL user password for XG database.
        /// </summary>
        public string XgDatabasePassword { get; private set; }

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
            // The database password is omitted from the log; only the user name is written.
            return $"Migration tool: '{this.MigrationTool}'. New Sidexis path: '{this.NewSidexisPath}'. Old Sidexis path: '{this.OldSidexisPath}'. XG database user: '{this.XgDatabaseUser}'.";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for XG server configuration migration request.
    /// </summary>
    public static class XgServerConfigurationMigrationRequestExtensions
    {
        /// <summary>
        /// Asserts whether request content is valid.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this XgServerConfigurationMigrationRequest request)
        {
            Assertion.NotNull(request, () => request);
            Assertion.IsTrue(File.Exists(request.MigrationTool), $"'{request.MigrationTool}' does not exist.");
            Assertion.NotNullOrWhiteSpace(request.NewSidexisPath, () => request.NewSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.OldSidexisPath, () => request.OldSidexisPath);
            Assertion.NotNullOrWhiteSpace(request.XgDatabaseUser, () => request.XgDatabaseUser);
            // A blank password is rejected, so this migration cannot be run with an empty SQL
            // password.
            Assertion.NotNullOrWhiteSpace(request.XgDatabasePassword, () => request.XgDatabasePassword);
        }
    }
}

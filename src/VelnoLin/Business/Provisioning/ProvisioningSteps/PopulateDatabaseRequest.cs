namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using JobEngine.ActionSteps;
    using VelnoLin.Business.Provisioning.Model;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Describes a request for populating database with data.
    /// </summary>
    public class PopulateDatabaseRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopulateDatabaseRequest"/> class.
        /// </summary>
        /// <param name="masterDatabaseDescriptor">
        /// Database descriptor of database server.
        /// </param>
        /// <param name="targetDatabaseDescriptor">
        /// Query descriptor.
        /// </param>
        /// <param name="targetVersion">
        /// Target version.
        /// </param>
        /// <param name="supportedVersions">
        /// Supported versions.
        /// </param>
        /// <param name="scriptFilePath">
        /// Script file path.
        /// </param>
        /// <param name="fullyQualifiedInstanceName">
        /// SQL Server instance.
        /// </param>
        /// <param name="database">
        /// Database.
        /// </param>
        public PopulateDatabaseRequest(DatabaseDescriptor masterDatabaseDescriptor, DatabaseDescriptor targetDatabaseDescriptor, VersionDescriptor targetVersion, List<VersionDescriptor> supportedVersions, string scriptFilePath, string fullyQualifiedInstanceName, string database)
        {
            // Values are stored unvalidated; Assert requires all of them.
            this.MasterDatabaseDescriptor = masterDatabaseDescriptor;
            this.TargetDatabaseDescriptor = targetDatabaseDescriptor;
            this.TargetVersion = targetVersion;
            this.SupportedVersions = supportedVersions;
            this.ScriptFilePath = scriptFilePath;
            this.FullyQualifiedInstanceName = fullyQualifiedInstanceName;
            this.Database = database;
        }

        #endregion

        /// <summary>
        /// Gets the target descriptor.
        /// </summary>
        public DatabaseDescriptor MasterDatabaseDescriptor { get; private set; }

        /// <summary>
        /// Gets the target database descriptor.
        /// </summary>
        public DatabaseDescriptor TargetDatabaseDescriptor { get; private set; }

        /// <summary>
        /// Gets the target version.
        /// </summary>
        public VersionDescriptor TargetVersion { get; private set; }

        /// <summary>
        /// Gets the supported versions.
        /// </summary>
        public List<VersionDescriptor> SupportedVersions { get; private set; }

        /// <summary>
        /// Gets the script file path.
        /// </summary>
        public string ScriptFilePath { get; private set; }

        /// <summary>
        /// Gets the SQL server instance.
        /// </summary>
        public string FullyQualifiedInstanceName { get; private set; }

        /// <summary>
        /// Gets the database name.
        /// </summary>
        public string Database { get; private set; }

        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            var output = new StringBuilder();
            output.AppendLine("Populate database request:");
            // ToString on a null descriptor throws here, so logging before Assert can fail with
            // NullReferenceException.
            output.AppendLine(this.MasterDatabaseDescriptor.ToString());
            output.AppendLine(this.TargetDatabaseDescriptor.ToString());
            output.AppendLine($"Script file path: '{this.ScriptFilePath}'. SQL Server instance: '{this.FullyQualifiedInstanceName}'. Database: '{this.Database}'.");

            if (this.TargetVersion != null)
            {
                output.AppendLine("Target version:");
                output.AppendLine($"Package id: '{this.TargetVersion.PackageId}'. Package: '{this.TargetVersion.Package}'. Version id: '{this.TargetVersion.VersionId}'. Version: '{this.TargetVersion.Version}'. Tenant: '{this.TargetVersion.Tenant}'.  Database version: '{this.TargetVersion.DatabaseVersion}'.");
            }
            else
            {
                output.AppendLine("Target version: Null.");
            }

            // A null list logs "No versions", and an empty list logs only the header, so the two
            // cases can be told apart.
            if (this.SupportedVersions != null)
            {
                output.AppendLine("Supported versions:");
                foreach (var version in this.SupportedVersions)
                {
                    output.AppendLine($"Package id: '{version.PackageId}'. Package: '{version.Package}'. Version id: '{version.VersionId}'. Version: '{version.Version}'. Tenant: '{version.Tenant}'.  Database version: '{version.DatabaseVersion}'.");
                }
            }
            else
            {
                output.AppendLine("Supported versions: No versions.");
            }

            // TrimEnd drops the final line break added by AppendLine.
            return output.ToString().TrimEnd();
        }
    }

    /// <summary>
    /// Provides extensions for <see cref="PopulateDatabaseRequest"/> class.
    /// </summary>
    public static class PopulateDatabaseRequestExtensions
    {
        /// <summary>
        /// Asserts whether object content is valid.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this PopulateDatabaseRequest request)
        {
            Assertion.NotNull(request, () => request);
            // Both descriptors must describe an MSSQL system.
            request.MasterDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            request.TargetDatabaseDescriptor.Assert(DatabaseSystemName.SqlServer);
            request.TargetVersion.Assert();
            // Null is checked before ForEach because calling ForEach on a null list would throw
            // NullReferenceException; an empty list is allowed.
            Assertion.NotNull(request.SupportedVersions, () => request.SupportedVersions);
            request.SupportedVersions.ForEach(descriptor => descriptor.Assert());
            Assertion.NotNullOrWhiteSpace(request.ScriptFilePath, () => request.ScriptFilePath);
            Assertion.NotNullOrWhiteSpace(request.FullyQualifiedInstanceName, () => request.FullyQualifiedInstanceName);
            Assertion.NotNullOrWhiteSpace(request.Database, () => request.Database);
        }
    }
}

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Describes a request for creating a new database.
    /// </summary>
    public class CreateDatabaseRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateDatabaseRequest"/> class.
        /// </summary>
        /// <param name="databaseDescriptor">
        /// The database descriptor.
        /// </param>
        /// <param name="dataBaseName">
        /// New database name.
        /// </param>
        /// <param name="databaseUser">
        /// Database user id.
        /// </param>
        /// <param name="isDefaultDbForLogin">
        /// Indicates whether the new database should be set as default for user.
        /// </param>
        public CreateDatabaseRequest(DatabaseDescriptor databaseDescriptor, string dataBaseName, string databaseUser, bool isDefaultDbForLogin)
        {
            // Nothing is validated here; the database name and user are never checked, not even by
            // Assert.
            this.IsDefaultDatabaseForLogin = isDefaultDbForLogin;
            this.MasterDatabaseDescriptor = databaseDescriptor;
            this.DatabaseUser = databaseUser;
            this.Database = dataBaseName;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the database descriptor.
        /// </summary>
        public DatabaseDescriptor MasterDatabaseDescriptor { get; private set; }

        /// <summary>
        /// Gets the database user.
        /// </summary>
        public string DatabaseUser { get; private set; }

        /// <summary>
        /// Gets the database.
        /// </summary>
        public string Database { get; private set; }

        /// <summary>
        /// Gets a flag that indicates whether the database is to be set as default for user.
        /// </summary>
        public bool IsDefaultDatabaseForLogin { get; private set; }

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
            return $"{this.MasterDatabaseDescriptor}. Database: {this.Database}";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for create database request.
    /// </summary>
    public static class CreateDatabaseRequestExtensions
    {
        /// <summary>
        /// Asserts the content of request.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this CreateDatabaseRequest request)
        {
            // Only the master descriptor is checked, and a null request throws
            // NullReferenceException instead of an assertion.
            Assertion.NotNull(request.MasterDatabaseDescriptor, () => request.MasterDatabaseDescriptor);
        }
    }
}

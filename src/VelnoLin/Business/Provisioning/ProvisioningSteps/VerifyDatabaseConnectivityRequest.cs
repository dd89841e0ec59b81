using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for verifying a database connectivity with specific credentials.
    /// </summary>
    public class VerifyDatabaseConnectivityRequest : IActionRequest, IVerifyDatabaseConnectivity
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifyDatabaseConnectivityRequest"/> class.
        /// </summary>
        /// <param name="instanceFullName">
        /// Full name of database instance.
        /// </param>
        /// <param name="databaseName">
        /// Name of database.
        /// </param>
        /// <param name="databaseDescription">
        /// Database description.
        /// </param>
        /// <param name="adminLogin">
        /// Administrator login.
        /// </param>
        /// <param name="adminPassword">
        /// Administrator password.
        /// </param>
        public VerifyDatabaseConnectivityRequest(string instanceFullName, string databaseName, string databaseDescription, string adminLogin, string adminPassword)
        {
            // Nothing is validated here; only the description is checked later by Assert.
            this.InstanceFullName = instanceFullName;
            this.DatabaseName = databaseName;
            this.DatabaseDescription = databaseDescription;
            this.AdminLogin = adminLogin;
            this.AdminPassword = adminPassword;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a full name of database instance.
        /// </summary>
        public string InstanceFullName { get; private set; }

        /// <summary>
        /// Gets the name of database.
        /// </summary>
        public string DatabaseName { get; private set; }

        /// <summary>
        /// Gets a human-readable database description.
        /// </summary>
        public string DatabaseDescription { get; private set; }

        /// <summary>
        /// Gets the administrator login.
        /// </summary>
        public string AdminLogin { get; private set; }

        /// <summary>
        /// Gets the administrator password.
        /// </summary>
        public string AdminPassword { get; private set; }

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
            // The admin password is deliberately left out of the log text; keep it out when
            // changing this message.
            return
                $"Instance fullname: '{this.InstanceFullName}'. Database name: '{this.DatabaseName}'. Database description: '{this.DatabaseDescription}'. Admin login: '{this.AdminLogin}'.";
        }

        #endregion
    }

    /// <summary>
    /// Defines extensions for <see cref="VerifyDatabaseConnectivityRequest"/> class.
    /// </summary>
    public static class VerifyDatabaseConnectivityRequestExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Asserts whether object is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this VerifyDatabaseConnectivityRequest request)
        {
            Assertion.NotNull(request, () => request);
            // Only the description is required. The instance name, database name, login and
            // password can be null or blank and still pass.
            Assertion.NotNullOrWhiteSpace(request.DatabaseDescription, () => request.DatabaseDescription);
        }

        #endregion
    }
}

using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using JobEngine.ActionSteps;
    using System.Diagnostics;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for creating a new odbc datasource.
    /// </summary>
    public class OdbcDatasourceRequest : IActionRequest, IOdbcDatasource
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OdbcDatasourceRequest"/> class.
        /// </summary>
        /// <param name="name">
        /// Name.
        /// </param>
        /// <param name="description">
        /// Odbc description.
        /// </param>
        /// <param name="serverUri">
        /// Server URL.
        /// </param>
        /// <param name="database">
        /// Database.
        /// </param>
        public OdbcDatasourceRequest(string name, string description, string serverUri, string database)
        {
            // No validation happens at construction; an empty name, server or database is caught
            // only when Assert runs.
            this.Name = name;
            this.Database = database;
            this.ServerUri = serverUri;
            this.Description = description;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a description.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets a datasource server uri.
        /// </summary>
        public string ServerUri { get; private set; }

        /// <summary>
        /// Gets a database.
        /// </summary>
        public string Database { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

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
            // Name is not included in the log text, so two data sources differing only by name log
            // identically.
            return $"Odbc Datasource, Description: {this.Description}, ServerUri: {this.ServerUri}, Database: {this.Database}";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for odbc datasource request object.
    /// </summary>
    public static class OdbcDatasourceRequestExtensions
    {
        /// <summary>
        /// Asserts the request content.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this OdbcDatasourceRequest request)
        {
            Assertion.NotNull(request, () => request);
            // These use NotNullOrEmpty rather than NotNullOrWhiteSpace, so a value of spaces
            // passes. Description is not checked and may be null.
            Assertion.NotNullOrEmpty(request.ServerUri, () => request.ServerUri);
            Assertion.NotNullOrEmpty(request.Name, () => request.Name);
            Assertion.NotNullOrEmpty(request.Database, () => request.Database);
        }
    }
}

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.Diagnostics.Contracts;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

    /// <summary>
    /// Describes a request for changing a hibernate configuration.
    /// </summary>
    public partial class HibernateConfigurationRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HibernateConfigurationRequest"/> class.
        /// </summary>
        /// <param name="databaseDescriptor">
        /// The database descriptor.
        /// </param>
        /// <param name="configFile">
        /// Full path to config file.
        /// </param>
        /// <param name="very1">
        /// The Very1 id.
        /// </param>
        /// <param name="very2">
        /// The Very2 id.
        /// </param>
        public HibernateConfigurationRequest(DatabaseDescriptor databaseDescriptor, string configFile, int very1, int very2)
        {
            // Contract.Assert is compiled only when the DEBUG and CONTRACTS_FULL symbols are
            // defined, so in other builds a null descriptor or blank path reaches the properties
            // unchecked; the Assert extension below is the check that runs at step time.
            Contract.Assert(databaseDescriptor != null, nameof(databaseDescriptor) + " can't be empty.");
            Contract.Assert(string.IsNullOrWhiteSpace(configFile) == false, nameof(configFile));

            this.DatabaseDescriptor = databaseDescriptor;
            this.ConfigFile = configFile;
            this.Very1 = very1;
            this.Very2 = very2;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the database descriptor.
        /// </summary>
        public DatabaseDescriptor DatabaseDescriptor { get; }

        /// <summary>
        /// Gets a path to the configuration file.
        /// </summary>
        public string ConfigFile { get; }

        /// <summary>
        /// Gets a Very1 id.
        /// </summary>
        public int Very1 { get; }

        /// <summary>
        /// Gets a Very2 id.
        /// </summary>
        public int Very2 { get; }

        #endregion
    }

    /// <summary>
    /// Defines extensions for <see cref="HibernateConfigurationRequest"/> class.
    /// </summary>
    public static class HibernateConfigurationRequestExtensions
    {
        /// <summary>
        /// Asserts whether objects is valid.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this HibernateConfigurationRequest request)
        {
            Assertion.NotNull(request, () => request);
            // Validation of the descriptor itself is delegated to its own Assert, which throws on
            // a null request descriptor because the call is an extension on a possibly null value.
            request.DatabaseDescriptor.Assert();
            Assertion.NotNullOrWhiteSpace(request.ConfigFile, () => request.ConfigFile);
            // The file must exist when the step is validated, not only when the request is built,
            // so a request created before the file is written fails here rather than during the
            // change.
            Assertion.IsTrue(File.Exists(request.ConfigFile), $"{request.ConfigFile} does not exist.");
        }
    }
}

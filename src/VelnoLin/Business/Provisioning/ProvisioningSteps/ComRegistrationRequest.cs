namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for executing COM batch registration.
    /// </summary>
    public class ComRegistrationRequest : IActionRequest
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComRegistrationRequest"/> class.
        /// </summary>
        /// <param name="batchfile">
        /// Batch file.
        /// </param>
        /// <param name="workingDirectory">
        /// Working directory.
        /// </param>
        public ComRegistrationRequest(string batchfile, string workingDirectory)
        {
            // Nothing is validated here; a null batch file path reaches File.Exists in Assert,
            // which returns false rather than throwing.
            this.BatchFile = batchfile;
            this.WorkingDirectory = workingDirectory;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets batch file.
        /// </summary>
        public string BatchFile { get; private set; }

        /// <summary>
        /// Gets working directory.
        /// </summary>
        public string WorkingDirectory { get; private set; }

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
            return $"Batch file: '{this.BatchFile}'. Working directory: '{this.WorkingDirectory}'.";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for COM registration execution request.
    /// </summary>
    public static class ComRegistrationRequestExtensions
    {
        /// <summary>
        /// Asserts whether request content is valid.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this ComRegistrationRequest request)
        {
            // Only the batch file is checked. A null request causes a NullReferenceException
            // instead of an assertion, and the working directory is not checked.
            Assertion.IsTrue(File.Exists(request.BatchFile), $"{request.BatchFile} does not exist.");
        }
    }
}

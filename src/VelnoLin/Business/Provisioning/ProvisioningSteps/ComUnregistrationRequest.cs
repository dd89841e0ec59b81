using VelnoLin.Business.Provisioning.Contracts;
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Diagnostics;
    using System.IO;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    /// Describes a request for executing COM batch unregistration.
    /// </summary>
    public class ComUnregistrationRequest : IActionRequest, ISidexisXgComUnregistration
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ComUnregistrationRequest"/> class.
        /// </summary>
        /// <param name="batchfile">
        /// Batch file.
        /// </param>
        /// <param name="workingDirectory">
        /// Working directory.
        /// </param>
        /// <param name="installLocationXg">
        /// XG Client Install Location
        /// </param>
        public ComUnregistrationRequest(string batchfile, string workingDirectory, string installLocationXg)
        {
            // None of the three values is validated at construction time.
            this.BatchFile = batchfile;
            this.WorkingDirectory = workingDirectory;
            this.InstallLocationXg = installLocationXg;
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

        /// <summary>
        /// Gets install location XG.
        /// </summary>
        public string InstallLocationXg { get; private set; }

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
            return $"Batch file: '{this.BatchFile}'. Working directory: '{this.WorkingDirectory}'. Install location XG: '{this.InstallLocationXg}'.";
        }

        #endregion
    }

    /// <summary>
    /// Provides extensions for COM unregistration execution request.
    /// </summary>
    public static class ComUnregistrationRequestExtensions
    {
        /// <summary>
        /// Asserts whether request content is valid.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this ComUnregistrationRequest request)
        {
            // Only the batch file must exist; the working directory and install location are
            // neither checked for null nor checked for existence.
            Assertion.IsTrue(File.Exists(request.BatchFile), $"{request.BatchFile} does not exist.");
        }
    }
}

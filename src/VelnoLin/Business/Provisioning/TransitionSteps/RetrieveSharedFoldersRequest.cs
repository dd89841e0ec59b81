/*
 * Request carrying the server name for the shared-folder retrieval step. The constructor rejects a
 * null or empty name, and the log message shows the name in quotes.
 */
using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    public class RetrieveSharedFoldersRequest : TransitionRequest
    {
        public RetrieveSharedFoldersRequest(string serverName)
        {
            Assertion.NotNullOrEmpty(serverName, () => serverName);

            ServerName = serverName;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string ServerName { get; private set; }

        public override string ToLogMessageInternal()
        {
            return "Server name: '" + ServerName + "'.";
        }
    }
}

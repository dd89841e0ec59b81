/*
 * Runs an external XG server configuration migration tool, taking the master station and master
 * data path straight from the request. DoMigration validates the request, checks for cancellation,
 * and creates a fresh warning list. That list is both returned through the out parameter and
 * stored in the static _warnings field. A nonzero exit code adds a warning to that list, while
 * non-blank message text throws a ProvisioningException.
 */
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Operations
{
	public abstract class XgServerConfigurationMigrationOperations {
		/// <summary>
		/// RunExternalMigrationTool appends to this field, so DoMigration must assign a new list to
		/// it before the tool runs.
		/// </summary>
		private static List<string> _warnings;

		public static void DoMigration(
			IXgServerConfigurationMigration request,
            out List<string> warnings, 
			CancellationToken cancellationToken)
		{
			XgServerConfigurationMigrationValidation.Assert(request);

			cancellationToken.ThrowIfCancellationRequested();

            warnings = _warnings = new List<string>();

            RunExternalMigrationTool(request, request.MasterStation, request.MasterDataPath);
		}

	    private static void RunExternalMigrationTool(
	        IXgServerConfigurationMigration request,
            string masterStation, string pdataPath)
	    {
	        var arguments =
	            "-newsidexispath=\"" + request.NewSidexisPath + "\" " +
	            "-oldsidexispath=\"" + request.OldSidexisPath + "\" " +
	            "-masterstation=\"" + masterStation + "\" " +
	            "-pdatapath=\"" + pdataPath + "\"";

	        string message = null;

	        int? proccessExitcode = ProcessHandler.StartProcessAndWait(request.MigrationTool, arguments, null, ProcessHandler.Options.WaitForExit | ProcessHandler.Options.ReadErrors, out message);
            // A null exit code becomes 0 through GetValueOrDefault and adds no warning; an exit
            // code of 2 adds a warning ending "exit code: 2.".
            if (proccessExitcode.GetValueOrDefault() != 0) {
                _warnings.Add(string.Format("Execution of XG server configuration migration tool failed. The process ended with an exit code: {0}.", proccessExitcode));
            }
	        // A whitespace-only message is ignored here, whereas the client migration throws for
	        // any non-empty message.
	        if (!string.IsNullOrWhiteSpace(message)) {
	            throw new ProvisioningException("Cannot run external XG configuration migration tool. " + message);
	        }
	    }
	}
}

/*
 * Reads the master station from a legacy SQL Server database and passes it, along with paths from
 * the request, to an external XG client configuration migration tool. DoMigration validates the
 * request and checks for cancellation once, before any work starts. GetLegacyMasterStation turns
 * any exception into error text instead of throwing. Non-empty text from either step becomes a
 * ProvisioningException. Because the lookup error is checked first, the tool never runs when the
 * master station could not be read.
 */
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;

namespace VelnoLin.Business.Provisioning.Operations
{
	public abstract class XgClientConfigurationMigrationOperations
    {
		public static void DoMigration(
			IXgClientConfigurationMigration request,
			CancellationToken cancellationToken)
		{
		    XgClientConfigurationMigrationValidation.Assert(request);

		    cancellationToken.ThrowIfCancellationRequested();

		    string errorMessage;
		    // Despite its name, executionErrorMessage holds the master station; the lookup's error
		    // text arrives through the out parameter.
		    var executionErrorMessage = GetLegacyMasterStation(request.LegacyDatabaseDescriptor, out errorMessage);
		    if (!string.IsNullOrEmpty(errorMessage)) {
		        throw new ProvisioningException("Cannot retrieve legacy master station. " + errorMessage);
		    }

		    var message = RunExternalMigrationTool(request, executionErrorMessage);
		    if (!string.IsNullOrEmpty(message)) {
		        throw new ProvisioningException("Cannot run external XG configuration migration tool. " + message);
		    }
		}

	    /// <summary>
	    /// On failure this returns an empty string and sets errorMessage to text built from the
	    /// exception and the descriptor's log message, so callers must check errorMessage rather
	    /// than the return value.
	    /// </summary>
	    private static string GetLegacyMasterStation(object databaseDescriptor, out string errorMessage) {
	        string masterStation;
	        errorMessage = string.Empty;
	        try {
	            masterStation = new SqlServerLegacyDataProvider().GetMasterStation((DatabaseDescriptor)databaseDescriptor);
	        }
	        catch (Exception ex) {
	            masterStation = string.Empty;
	            errorMessage = ex.ToLogMessage("Error on retrieving legacy master station. {0}", ((DatabaseDescriptor)databaseDescriptor).ToLogMessage());
	        }
	        return masterStation;
	    }

	    private static string RunExternalMigrationTool(object request, string masterStation) {
	        // The tool receives four space-separated -name="value" switches; the new and old paths
	        // and the pdata path come from the request, and the master station comes from the
	        // legacy lookup.
	        var arguments =
	            "-newsidexispath=\"" + ((IXgClientConfigurationMigration)request).NewSidexisPath + "\" " +
	            "-oldsidexispath=\"" + ((IXgClientConfigurationMigration)request).OldSidexisPath + "\" " +
	            "-masterstation=\"" + masterStation + "\" " +
	            "-pdatapath=\"" + ((IXgClientConfigurationMigration)request).PdataPath + "\"";

	        string message = null;
	        // The process exit code returned here is discarded. Only the message written through
	        // the out parameter is passed back, and DoMigration treats a null or empty message as
	        // success.
	        ProcessHandler.StartProcessAndWait(((IXgClientConfigurationMigration)request).MigrationTool, arguments, null, ProcessHandler.Options.WaitForExit | ProcessHandler.Options.ReadErrors, out message);
	        return message;
	    }
   }
}

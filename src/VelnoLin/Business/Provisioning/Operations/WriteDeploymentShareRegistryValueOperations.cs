/*
 * Writes the deployment share and secure share data into the registry values named by the request,
 * using the 64-bit LocalMachine view. WriteValues validates the request and checks for
 * cancellation, then hands each name and data pair in turn to WriteProvisioningRegistryValue. That
 * helper collects a missing-key flag and any error text from RegistryHandler and raises one
 * ProvisioningException. If the first write throws, the second write is not attempted.
 */
using System.Threading;
using Microsoft.Win32;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.WindowsRegistry;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.Operations
{
	public abstract class WriteDeploymentShareRegistryValueOperations {
		public static void WriteValues(IWriteDeploymentShareRegistryValues request, CancellationToken cancellationToken) {
			WriteDeploymentShareRegistryValueValidation.Assert(request);
			cancellationToken.ThrowIfCancellationRequested();
		    WriteProvisioningRegistryValue(request.DeploymentShareRegistryValue, request.DeploymentShare);
			WriteProvisioningRegistryValue(request.DeploymentSecureShareRegistryValue, request.DeploymentSecureShare);
		}

	    /// <summary>
	    /// Both arguments are cast to string, so a non-string argument throws InvalidCastException
	    /// before anything is written.
	    /// </summary>
	    private static void WriteProvisioningRegistryValue(object value, object data) {
	        var keyDoesNotExist = false;
	        var errorMessage = string.Empty;
	        var errors = new List<string>();

	        RegistryHandler.WriteValue(RegistryHive.LocalMachine, RegistryView.Registry64, (string) value, (string) data, out keyDoesNotExist, out errorMessage);

	        if (keyDoesNotExist) {
	            errors.Add("key does not exist");
	        }

	        if (!string.IsNullOrEmpty(errorMessage)) {
	            errors.Add(errorMessage);
	        }

	        // Both failures can be reported together; a missing key plus error text produces "...
	        // failed: key does not exist and <error text>".
	        if (errors.Count > 0) {
	            throw new ProvisioningException(string.Concat("Writing deployment share registry value ", value, "=", data, " failed: ", string.Join(" and ", errors)));
	        }
	    }
	}
}

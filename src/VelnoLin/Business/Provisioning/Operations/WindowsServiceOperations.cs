/*
 * Installs or removes a Windows service for provisioning requests, wrapping the ServiceHandler
 * calls with validation, cancellation checks and error-to-exception conversion. Reinstalling goes
 * validate, install (with a local SQL Server instance as a dependency when applicable), then poll
 * the service's IsAlive endpoint until it answers or a time limit passes. Uninstalling goes
 * validate, then remove the service only if it currently exists. Failures reported through
 * ServiceHandler's out error strings become ProvisioningException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Services;
using VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Business.Provisioning.Validators;

namespace VelnoLin.Business.Provisioning.Operations
{
	public abstract class WindowsServiceOperations
	{
		/// <summary>
		/// Cancellation is checked before the install and again before the liveness wait, so a
		/// cancelled token stops the work before the next long-running step starts.
		/// </summary>
		public static void ReInstallWindowsService(IReInstallWindowsService request, CancellationToken cancellationToken)
		{
			WindowsServiceValidation.Assert(request);

			cancellationToken.ThrowIfCancellationRequested();

			Reinstall(request,
					  cancellationToken);

			cancellationToken.ThrowIfCancellationRequested();

			CheckServiceIsAlive(request.RootUrl,
								cancellationToken);
		}

		public static void UninstallWindowsService
		(
			IUninstallWindowsService request,
			CancellationToken cancellationToken
		)
		{
			WindowsServiceValidation.Assert(request);

			cancellationToken.ThrowIfCancellationRequested();

			Uninstall(request.ServiceName,
					  request.ServiceUninstallTimeOutInSec,
					  cancellationToken);
		}

		#region Utility methods

		/// <summary>
		/// Sleeps 15 s first, then polls IsAlive, sleeping 15 s after each failed or throwing call,
		/// until 75 s have passed since polling began. For example, if calls fail at t=0, 15, 30,
		/// 45 and 60, the check at t=75 ends the loop and throws.
		/// </summary>
		private static void CheckServiceIsAlive
		(
			object rootUrl,
			CancellationToken cancellationToken
		)
		{
			var waitInBetweenTimeSpan = TimeSpan.FromSeconds(15);

			var timeSpanUntilError = TimeSpan.FromSeconds(75);

			cancellationToken.ThrowIfCancellationRequested();

			System.Threading.Thread.Sleep(waitInBetweenTimeSpan);

			var startTime = DateTime.Now;

			while (true)
			{
				try
				{
					cancellationToken.ThrowIfCancellationRequested();

					var endTime = DateTime.Now;

					// Elapsed time is checked before each call, so an in-flight call can run past
					// the 75 s mark.
					if (!(endTime.Subtract(startTime) < timeSpanUntilError))
					{
						break;
					}

					var response = ProvisioningServiceProxy.IsAlive((string)rootUrl);

					if (response.Succeeded)
					{
						return;
					}

					System.Threading.Thread.Sleep(waitInBetweenTimeSpan);
				}
				catch (OperationCanceledException)
				{
					throw;
				}

				catch (Exception)
				{
					// Any other failure, such as the service not listening yet, counts as "not
					// alive yet" and polling continues.
					System.Threading.Thread.Sleep(waitInBetweenTimeSpan);
				}
			}

			// The reported duration adds the initial wait to the limit: 15 + 75 = 90 seconds.
			throw new ProvisioningException
			(
				"Unable to call " +
				"IsAlive method of service with " +
				string.Format
				(
					"URL '{0}' for {1} seconds.",
					rootUrl,
					(waitInBetweenTimeSpan +
					 timeSpanUntilError)
					.TotalSeconds
				)
			);
		}

		/// <summary>
		/// Yields the SQL Server instance's service name as a dependency only when the configured
		/// SQL Server is on this host; a remote server yields nothing.
		/// </summary>
		private static IEnumerable<string> GetPrerequisiteServices
		(
			object request
		)
		{
			if (!NetworkHostHandler.IsOnLocalHost(((IReInstallWindowsService)request).SqlServer))
			{
				yield break;
			}

			yield return "MSSQL$" +
						 ((IReInstallWindowsService)request).SqlServerInstanceName;
		}

		/// <summary>
		/// The loop never repeats: an empty or whitespace error string breaks out, and any other
		/// error string throws.
		/// </summary>
		private static void Reinstall
		(
			object request,
			CancellationToken cancellationToken
		)
		{
			var anErrorOccurred =
				(string)null;

			while (true)
			{
				ServiceHandler
					.InstallWindowsService
					(
						((IReInstallWindowsService)request).ServiceName,
						((IReInstallWindowsService)request).Executable,
						((IReInstallWindowsService)request).DisplayName,
						((IReInstallWindowsService)request).User,
						((IReInstallWindowsService)request).Password,
						((IReInstallWindowsService)request).ServiceUninstallTimeOutInSec,
						GetPrerequisiteServices(request)
							.ToArray(),
						((IReInstallWindowsService)request).ServiceRestartDescriptor,
						cancellationToken,
						out anErrorOccurred
					);

				if (string.IsNullOrWhiteSpace(anErrorOccurred))
				{
					break;
				}

				throw new ProvisioningException
				(
					"Cannot install Windows service. " +
					"Details: " +
					$"'{anErrorOccurred}'"
				);
			}
		}

		/// <summary>
		/// When the existence check returns false with no error, nothing is removed and no
		/// exception is thrown. An error from either the existence check or the removal is thrown.
		/// </summary>
		private static void Uninstall
		(
			object serviceName,
			int uninstallTimeOutInSec,
			CancellationToken cancellationToken
		)
		{
			string anErrorOccurred;

			if (ServiceHandler.DoesWindowsServiceExist
				(
					((string)serviceName),
					out anErrorOccurred
				) &&
				string.IsNullOrEmpty(anErrorOccurred))
			{
				ServiceHandler.UninstallWindowsService
				(
					((string)serviceName),
					uninstallTimeOutInSec,
					cancellationToken,
					out anErrorOccurred
				);
			}

			if (!string.IsNullOrWhiteSpace(anErrorOccurred))
			{
				throw new ProvisioningException
				(
					"Cannot install Windows service. " +
					anErrorOccurred
				);
			}
		}

		#endregion
	}
}

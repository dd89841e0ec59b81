/*
 * Manages Windows services through two routes: ServiceController for querying, starting and
 * stopping, and sc.exe runs through ProcessHandler for creating, deleting and reconfiguring. The
 * public methods turn seconds into a TimeSpan and hand off to private Internal helpers. Those
 * helpers mostly report failure as a false result plus text in errorMessage rather than by
 * throwing, so callers of the void methods see failure only as a non-empty errorMessage.
 * Installation chains the helpers in a fixed order: remove any existing service of that name,
 * start prerequisites, create, stop, switch to delayed-auto start, optionally set the logon user
 * and failure restarts, then start. The class keeps no state and queries the live service control
 * manager on each call.
 */
namespace VelnoLin.Infrastructure.Advanced.WindowsServiceManagement;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;

/// <summary>
/// Handles some common Windows service functions.
/// </summary>
public abstract class ServiceHandler // 工作职责：处理一些常见的Windows服务功能。
{
	#region Public Methods

	/// <summary>
	/// Changes the log on user of a Windows service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="userName">The name of the service logon principal (user).</param>
	/// <param name="password">The password of the service.</param>
	/// <param name="errorMessage">The error message.</param>
	/// <returns>
	///   <c>true</c> if the log on account could be changed, otherwise <c>false</c>.
	/// </returns>
	public static bool ConfigureServiceLogonUser(string serviceName, string userName, string password, out string errorMessage) // 工作职责：更改Windows服务的登录用户。参数解释：serviceName：服务的名称。userName：服务登录主体（用户）的名称。password：服务的密码。errorMessage：错误消息。 返回值解释：如果可以更改登录帐户，则返回<c>true</c>；否则返回<c>false</c>。
	{
		// Passes the arguments straight through without the empty-user check that installation
		// applies, so sc.exe runs with whatever userName is given.
		return InternalConfigureServiceLogonUser(serviceName, userName, password, out errorMessage);
	}

	/// <summary>
	/// Determines whether Windows service exists.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <returns>
	///   <c>true</c> if Windows service exists, otherwise <c>false</c>.
	/// </returns>
	public static bool DoesWindowsServiceExist(string serviceName) // 工作职责：确定Windows服务是否存在。参数解释：serviceName：服务的名称。 返回值解释：如果存在Windows服务，则返回<c>true</c>，否则返回<c>false</c>。
	{
		// Exceptions from the name assertion or from enumerating services reach the caller here;
		// the overload with errorMessage catches them instead.
		return InternalDoesServiceExist(serviceName);
	}

	/// <summary>
	/// Check if a windows service is running.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <returns> True if the service is running , false if it's not running</returns>
	public static bool IsWindowsServiceRunning(string serviceName) // 工作职责：检查Windows服务是否正在运行。参数解释：serviceName：服务的名称。 返回值解释：如果服务正在运行，则返回<c>true</c>，否则返回<c>false</c>。
	{
		var result = false;
		ServiceController? service = null;

		try
		{
			// Constructing the controller does not contact the service control manager; reading
			// Status does, and for an unknown name it throws InvalidOperationException, which
			// propagates after the finally block disposes the controller.
			service = new ServiceController(serviceName);
			// Only Running counts; StartPending, StopPending, Paused and every other state give
			// false.
			result = service.Status == ServiceControllerStatus.Running;
		}
		finally
		{
			service?.Dispose();
		}

		return result;
	}

	/// <summary>
	/// Determines whether Windows service exists.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="errorMessage">The error message.</param>
	/// <returns>
	///   <c>true</c> if Windows service exists, otherwise <c>false</c>.
	/// </returns>
	public static bool DoesWindowsServiceExist(string serviceName, out string errorMessage) // 工作职责：确定Windows服务是否存在。参数解释：serviceName：服务的名称。errorMessage：错误消息。 返回值解释：如果存在Windows服务，则返回<c>true</c>，否则返回<c>false</c>。
	{
		var result = false;
		// Starts empty so that a successful lookup returns no text, whether or not the service was
		// found.
		errorMessage = string.Empty;
		try
		{
			result = InternalDoesServiceExist(serviceName);
		}
		catch (Exception ex)
		{
			result = false;
			// The result stays false, so a failed lookup cannot be read as an existing service;
			// the context text names the service through the {0} placeholder.
			errorMessage = ex.ToLogMessage("Error on verifying whether Windows service '{0}' exists.", serviceName);
		}

		return result;
	}


	/// <summary>
	/// Determines whether service exists.
	/// </summary>
	/// <param name="serviceNameFilterPredicate">The service name filter predicate.</param>
	/// <returns>
	///   <c>true</c> if service exists, otherwise <c>false</c>.
	/// </returns>
	public static bool AnyWindowsServiceExists(Predicate<string> serviceNameFilterPredicate) // 工作职责：确定服务是否存在。参数解释：serviceNameFilterPredicate：服务名称过滤谓词。 返回值解释：如果存在服务，则返回<c> true </c>；否则返回<c> false </c>。
	{
		// GetServices lists non-driver services, and Any stops at the first name the predicate
		// accepts; an exception thrown by the predicate reaches the caller.
		return ServiceController.GetServices()
			.Any(sc => serviceNameFilterPredicate(sc.ServiceName)); // 使用Lambda表达式检查是否有任何服务满足过滤条件
	}

	/// <summary>
	/// Starts the service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="timeoutInSeconds">The timeout in seconds.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="errorMessage">The error message.</param>
	public static void StartService(string serviceName, int timeoutInSeconds, CancellationToken cancellationToken, out string errorMessage) // 工作职责：启动服务。参数解释：serviceName：服务的名称。timeoutInSeconds：超时时间（秒）。cancellationToken：取消令牌。errorMessage：错误消息。
	{
		// The helper's boolean result is discarded, so success shows only as an empty
		// errorMessage; cancellation escapes as OperationCanceledException because the helper
		// rethrows it.
		InternalStartServiceAndWaitUntilServiceHasStarted(serviceName, TimeSpan.FromSeconds(timeoutInSeconds), cancellationToken, out errorMessage);
	}

	/// <summary>
	/// Stops the service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="timeoutInSeconds">The timeout in seconds.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="errorMessage">The error message.</param>
	/// <returns>
	///   <c>true</c> if successful, otherwise <c>false</c>.
	/// </returns>
	public static bool StopService(string serviceName, int timeoutInSeconds, CancellationToken cancellationToken, out string errorMessage) // 工作职责：停止服务。参数解释：serviceName：服务名称。timeoutInSeconds：超时时间（秒）。cancellationToken：取消操作的令牌。errorMessage：错误消息。 返回值解释：如果成功停止服务则返回 <c>true</c>，否则返回 <c>false</c>。
	{
		TimeSpan timeout = TimeSpan.FromSeconds(timeoutInSeconds);
		return InternalStopServiceAndWaitUntilServiceHasStopped(serviceName, timeout, cancellationToken, out errorMessage);
	}

	/// <summary>
	/// Restarts the service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="timeoutInSeconds">The timeout in seconds.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="errorMessage">The error message.</param>
	public static void RestartService(string serviceName, int timeoutInSeconds, CancellationToken cancellationToken, out string errorMessage) // 工作职责：重新启动服务。参数解释：serviceName：服务的名称。timeoutInSeconds：超时时间（秒）。cancellationToken：取消令牌。errorMessage：错误消息。
	{
		// Both steps are wrapped so that an unexpected exception, including a cancellation
		// rethrown by the start helper, becomes errorMessage text instead of escaping.
		try
		{
			var timeout = TimeSpan.FromSeconds(timeoutInSeconds);

			// Stop must succeed first: if it fails or times out, its errorMessage is kept and no
			// start is attempted. Each phase gets the full timeout separately, so a restart can
			// take up to twice timeoutInSeconds.
			if (!InternalStopServiceAndWaitUntilServiceHasStopped(serviceName, timeout, cancellationToken, out errorMessage))
				return;

			InternalStartServiceAndWaitUntilServiceHasStarted(serviceName, timeout, cancellationToken, out errorMessage);
		}
		catch (Exception ex)
		{
			errorMessage = ex.ToLogMessage("Error on restarting windows service. Service name: '{0}'.", serviceName);
		}
	}

	/// <summary>
	/// Installs the windows service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="serviceExecutable">The service executable.</param>
	/// <param name="displayName">The display name.</param>
	/// <param name="userName">The name of the service log on user.</param>
	/// <param name="password">The password of the service log on user.</param>
	/// <param name="timeoutInSeconds">The timeout in seconds.</param>
	/// <param name="prerequisiteServiceNames">The prerequisite service.</param>
	/// <param name="serviceRestartDescriptor">The service restart descriptor.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="errorMessage">The error message.</param>
	public static void InstallWindowsService(string serviceName, string serviceExecutable, string displayName, string userName, string password, int timeoutInSeconds, string[] prerequisiteServiceNames, ServiceRestartDescriptor serviceRestartDescriptor, CancellationToken cancellationToken, out string errorMessage) // 工作职责：安装Windows服务。参数解释：serviceName：服务的名称。serviceExecutable：服务的可执行文件。displayName：显示名称。userName：服务登录用户的名称。password：服务登录用户的密码。timeoutInSeconds：超时时间（秒）。prerequisiteServiceNames：先决条件服务。serviceRestartDescriptor：服务重启描述符。cancellationToken：取消令牌。errorMessage：错误消息。
	{
		var timeout = TimeSpan.FromSeconds(timeoutInSeconds);

		// On success errorMessage comes back empty, because the final start step resets it; a
		// failure comes back prefixed with service name, display name and executable.
		InternalInstallService(serviceName, serviceExecutable, displayName, userName, password, prerequisiteServiceNames, serviceRestartDescriptor, out errorMessage, timeout, cancellationToken);
	}

	/// <summary>
	/// Uninstalls the windows service.
	/// </summary>
	/// <param name="serviceName">Name of the service.</param>
	/// <param name="timeoutInSeconds">The timeout in seconds.</param>
	/// <param name="cancellationToken">The cancellation token.</param>
	/// <param name="errorMessage">The error message.</param>
	public static void UninstallWindowsService(string serviceName, int timeoutInSeconds, CancellationToken cancellationToken, out string errorMessage) // 工作职责：卸载Windows服务。参数解释：serviceName：服务的名称。timeoutInSeconds：超时时间（秒）。cancellationToken：取消令牌。errorMessage：错误消息。
	{
		// No existence check comes first here, so a missing service fails in the stop step with
		// its InvalidOperationException message.
		InternalUninstallService(serviceName, TimeSpan.FromSeconds(timeoutInSeconds), cancellationToken, out errorMessage);
	}

	#endregion
	#region Private Methods

	private static void InternalInstallService(string serviceName, string serviceExecutable, string displayName, string userName, string password, string[] prerequisiteServiceNames, ServiceRestartDescriptor serviceRestartDescriptor, out string errorMessage, TimeSpan timeout, CancellationToken cancellationToken)
	{
		// The inner step's message is wrapped as Details only on failure; on success the empty
		// text set by the last step is kept.
		if (!DoInternalInstallService(serviceName, serviceExecutable, displayName, userName, password, prerequisiteServiceNames, serviceRestartDescriptor, out errorMessage, timeout, cancellationToken))
			errorMessage = "Error on installing windows service. Service name: '" + serviceName + "'. Display name: '" + displayName + "'. Executable: '" + serviceExecutable + "'. Details: '" + errorMessage + "'";
	}

	private static bool InternalDoesServiceExist(string serviceName) // 工作职责：确定Windows服务是否存在。参数解释：serviceName：服务的名称。 返回值解释：如果存在Windows服务，则返回<c>true</c>，否则返回<c>false</c>。
	{
		// The assertion helper checks the name before any enumeration, so empty or whitespace
		// names never reach the comparison.
		Assertion.NotNullOrWhiteSpace(serviceName, () => serviceName); // 检查服务名称不为空或空白。
		// Matches on ServiceName only, never DisplayName, and ignores case: 'MySvc' finds a
		// service registered as 'mysvc'.
		return ServiceController.GetServices().Any(sc => string.Equals(sc.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase)); // 通过比较服务名称，检查是否存在具有提供的名称的服务。
	}

	private static bool DoInternalInstallService(string serviceName, string serviceExecutable, string displayName, string userName, string password, string[] prerequisiteServiceNames, ServiceRestartDescriptor serviceRestartDescriptor, out string errorMessage, TimeSpan timeout, CancellationToken cancellationToken)
	{
		// A service of the same name is stopped and deleted first, and an absent one passes
		// straight through. Each step below overwrites errorMessage, and the first failing step
		// ends the chain with its own message.
		if (!InternalUninstallExistingWindowsService(serviceName, out errorMessage, timeout, cancellationToken))
			return false;

		// A null array becomes an empty sequence for the wait loop; the create step below receives
		// the original array and handles null itself.
		IEnumerable<string> prerequisteServices = prerequisiteServiceNames ?? Enumerable.Empty<string>();

		// Each prerequisite is actively started, not just awaited, with the full timeout each; a
		// cancellation in this loop throws out of the whole install, since nothing in the chain
		// catches it.
		if (!InternalWaitUntilAllPrerequisiteServicesHasBeenStarted(prerequisteServices, timeout, cancellationToken, out errorMessage))
			return false;

		if (!InternalCreateService(serviceName, serviceExecutable, displayName, prerequisiteServiceNames, out errorMessage))
			return false;

		// sc.exe create does not start the service, so this stop normally returns at once; it
		// ensures a Stopped state before reconfiguration.
		if (!InternalStopServiceAndWaitUntilServiceHasStopped(serviceName, timeout, cancellationToken, out errorMessage))
			return false;

		// Replaces the start= auto given at creation with delayed automatic start.
		if (!InternalConfigureServiceToStartDelayedAuto(serviceName, out errorMessage))
			return false;

		// Without a user name the service keeps the account it was created with.
		if (!string.IsNullOrEmpty(userName))
		{
			if (!InternalConfigureServiceLogonUser(serviceName, userName, password, out errorMessage))
				return false;
		}

		if (serviceRestartDescriptor != null)
		{
			// Restart settings go to descriptor.ServiceName, which is used as given and not
			// compared with serviceName.
			if (!InternalConfigureServiceRestart(serviceRestartDescriptor, out errorMessage))
				return false;
		}

		return InternalStartServiceAndWaitUntilServiceHasStarted(serviceName, timeout, cancellationToken, out errorMessage); // 启动服务并等待服务启动。
	}

	private static bool InternalUninstallExistingWindowsService(string serviceName, out string errorMessage, TimeSpan timeout, CancellationToken cancellationToken) // 工作职责：卸载现有的Windows服务。参数解释：serviceName：服务的名称。errorMessage：错误消息。timeout：超时时间。cancellationToken：取消令牌。 返回值解释：如果成功卸载Windows服务则返回true，否则返回false。
	{
		errorMessage = string.Empty;
		try
		{
			// Existence is checked first because the uninstall helper fails for a missing service
			// when it tries to read its status to stop it.
			if (InternalDoesServiceExist(serviceName))
			{
				if (!InternalUninstallService(serviceName, timeout, cancellationToken, out errorMessage))
					return false;
			}
		}
		catch (Exception ex)
		{
			errorMessage = ex.ToLogMessage("Cannot uninstall existing Windows service: '" + serviceName + "'."); // 捕获异常并报告错误消息。
			return false;
		}

		return true;
	}

	private static bool InternalWaitUntilAllPrerequisiteServicesHasBeenStarted(IEnumerable<string> prerequisiteServiceNames, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage)
	{
		// Starts empty so an empty prerequisite list succeeds with no message.
		errorMessage = string.Empty;

		// Services are handled one at a time in array order; the first that does not reach Running
		// ends the loop, and later ones are not attempted.
		foreach (var prerequisteService in prerequisiteServiceNames)
		{
			// Cancellation is checked before each service as well as being passed into each wait.
			cancellationToken.ThrowIfCancellationRequested();

			if (!InternalStartServiceAndWaitUntilServiceHasStarted(prerequisteService, timeout, cancellationToken, out errorMessage))
			{
				// The start helper's reason is appended after the failing prerequisite's name.
				errorMessage = "Waiting for prerequisite service '" + prerequisteService + "' to start failed. " + errorMessage;
				return false;
			}
		}

		return true;
	}

	private static bool InternalCreateService(string serviceName, string serviceExecutable, string displayName, string[] prerequisiteServiceNames, out string errorMessage) // 工作职责：创建Windows服务。参数解释：serviceName：服务的名称。serviceExecutable：服务的可执行文件。displayName：显示名称。prerequisiteServiceNames：先决条件服务名称。errorMessage：错误消息。 返回值解释：如果成功创建Windows服务则返回true，否则返回false。
	{
		int? exitCode;
		int expectedSuccessExitCode;
		string arguments;

		// The depend= clause is added only for a non-empty list, with names joined by '/': Tcpip
		// and Dnscache give 'depend= Tcpip/Dnscache'.
		if ((prerequisiteServiceNames != null) && prerequisiteServiceNames.Any())
		{
			// sc.exe expects each option name to end in '= ' with the value as a separate token.
			// With service Svc, executable C:\Apps\svc.exe and display name My Svc, the else
			// branch yields: create Svc binpath= "C:\Apps\svc.exe" DisplayName= "My Svc" start=
			// auto. The service name and dependency names are inserted unquoted.
			arguments = "create" + " " + serviceName + " " +
			            "binpath= " + "\"" + EncodeParameterArgument(serviceExecutable) + "\"" + " " +
			            "DisplayName= " + "\"" + EncodeParameterArgument(displayName) + "\"" + " " +
			            "depend= " + string.Join("/", prerequisiteServiceNames) + " " +
			            "start= auto";
		}
		else
		{
			arguments = "create" + " " + serviceName + " " +
			            "binpath= " + "\"" + EncodeParameterArgument(serviceExecutable) + "\"" + " " +
			            "DisplayName= " + "\"" + EncodeParameterArgument(displayName) + "\"" + " " +
			            "start= auto";
		}

		exitCode = ProcessHandler.StartProcessAndWait("sc.exe", arguments, null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadErrors, out errorMessage); // 启动进程并等待服务注册。
		expectedSuccessExitCode = 0;

		// Failure means any error text or an exit code above zero. A null exit code compares false
		// in C#, so it passes when no error text came back, as does a negative code.
		if (!string.IsNullOrEmpty(errorMessage) || exitCode > expectedSuccessExitCode)
		{
			errorMessage = string.Format("Installing windows service failed. Exit code: '{0}'. Service name: '{1}'. Display name: '{2}'. Executable: '{3}'. {4}", exitCode, serviceName, displayName, serviceExecutable, errorMessage);
			return false;
		}

		return true; // 成功安装Windows服务。
	}

	private static bool InternalUninstallService(string serviceName, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage)
	{
		bool result;

		// Deletion runs only once the service has reached Stopped; a failure in either step gets
		// the 'Uninstalling service failed.' prefix on top of the step's own message.
		if (InternalStopServiceAndWaitUntilServiceHasStopped(serviceName, timeout, cancellationToken, out errorMessage))
		{
			result = InternalDeleteServiceAndWaitUntilItHasBeenDeleted(serviceName, timeout, cancellationToken, out errorMessage);
		}
		else
		{
			result = false;
		}

		if (!result)
			errorMessage = "Uninstalling service failed. " + errorMessage;

		return result;
	}

	private static bool InternalDeleteServiceAndWaitUntilItHasBeenDeleted(string serviceName, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage) // 工作职责：删除Windows服务并等待其删除。参数解释：serviceName：服务的名称。timeout：超时时间。cancellationToken：取消令牌。errorMessage：错误消息。 返回值解释：如果Windows服务成功删除并等待其删除，则返回true，否则返回false。
	{
		// The name is passed unquoted, for example 'delete Svc'.
		string queryDeleteProgram = "delete " + serviceName;

		int? exitCode = ProcessHandler.StartProcessAndWait("sc.exe",
		                                                   queryDeleteProgram,
		                                                   null,
		                                                   ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadErrors,
		                                                   out errorMessage);

		int expectedSuccessExitCode = 0;

		// Same success rule as creation: no error text and an exit code not above zero.
		if (!string.IsNullOrEmpty(errorMessage) || exitCode > expectedSuccessExitCode)
		{
			errorMessage = string.Format("Delete windows service failed. Exit code: '{0}'. Service name: '{1}'. {2}", exitCode, serviceName, errorMessage);
			return false;
		}

		// sc delete can leave a service only marked for deletion while handles to it remain open,
		// so its disappearance from the service list is polled before success is reported.
		if (!InternalWaitUntilServiceHasBeenDeleted(serviceName, timeout, cancellationToken, out errorMessage))
		{
			errorMessage = "Window Service could not be deleted. Reboot required. " + errorMessage;
			return false;
		}

		return true;
	}

	private static bool InternalWaitUntilServiceHasBeenDeleted(string serviceName, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage)
	{
		errorMessage = string.Empty;

		try
		{
			// Elapsed time is measured against UTC clock time, so the loop gives up after roughly
			// the timeout plus one 250 ms sleep.
			var startTime = DateTime.UtcNow;

			while (true) // Check in a loop, since the service is not immediately deleted.
			{
				// Existence is tested before the timeout, so an already deleted service succeeds
				// even with a zero timeout; with a 30 second timeout the loop polls about 120
				// times.
				if (!InternalDoesServiceExist(serviceName))
					break;

				// Cancellation throws here, but the catch below turns it into a false result
				// carrying the exception's log text.
				cancellationToken.ThrowIfCancellationRequested();

				if (DateTime.UtcNow - startTime > timeout)
				{
					errorMessage = "Timeout while waiting for service '" + serviceName + "' deletion.";
					return false;
				}

				Thread.Sleep(250);
			}
		}
		catch (Exception ex)
		{
			errorMessage = ex.ToLogMessage();
			return false;
		}

		return true;
	}

	private static bool InternalConfigureServiceToStartDelayedAuto(string serviceName, out string errorMessage)
	{
		// For example 'config Svc start= delayed-auto', which sets automatic start with a delay
		// after boot.
		string configureStartDelayedAuto = "config " + serviceName + " start= delayed-auto";
		int? exitCode = ProcessHandler.StartProcessAndWait("sc.exe",
		                                                   configureStartDelayedAuto,
		                                                   null,
		                                                   ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadErrors,
		                                                   out errorMessage);

		int expectedSuccessExitCode = 0;

		if (!string.IsNullOrEmpty(errorMessage) || exitCode > expectedSuccessExitCode)
		{
			errorMessage = string.Format("Could not set service start to delayed-auto. Exit code: '{0}'. Service name: '{1}'.", exitCode, serviceName);
			return false;
		}

		return true;
	}

	private static bool InternalStartServiceAndWaitUntilServiceHasStarted(string serviceName, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage) // 工作职责：启动Windows服务并等待其启动。参数解释：serviceName：服务的名称。timeout：超时时间。cancellationToken：取消令牌。errorMessage：错误消息。 返回值解释：如果Windows服务成功启动并等待其启动，则返回true，否则返回false。
	{
		bool success;
		errorMessage = string.Empty;

		try
		{
			// The controller is disposed on every path, including the early return.
			using (var sc = new ServiceController(serviceName))
			{
				// An already running service succeeds without calling Start, which throws
				// InvalidOperationException for a service that is already running.
				if (sc.Status == ServiceControllerStatus.Running)
					return true;

				sc.Start();

				var lastStatus = ServiceControllerExtensions.WaitWhileStatus(sc, ServiceControllerStatus.StartPending, timeout, cancellationToken); // 等待服务离开启动挂起状态或超时。

				// Only Running counts as success; any other returned state, such as Stopped when
				// the service process exits during startup, is reported in the message.
				if (lastStatus == ServiceControllerStatus.Running)
					success = true;
				else
				{
					errorMessage = string.Format("Waiting for service with name '{0}' to start failed. Last state was '{1}'.", serviceName, lastStatus); // 构造包含最后状态的错误消息。
					success = false;
				}
			}
		}
		catch (OperationCanceledException)
		{
			// Cancellation propagates instead of becoming an error message, so the prerequisite
			// loop and the install chain stop entirely.
			throw;
		}
		catch (Exception ex)
		{
			// Only ex.Message is kept, such as the error raised for an unknown name or a service
			// that refuses to start.
			errorMessage = "Could not start service with name: '" + serviceName + "'. Reason: '" + ex.Message + "'.";
			success = false;
		}

		return success;
	}

	private static bool InternalConfigureServiceRestart(ServiceRestartDescriptor descriptor, out string errorMessage) // 工作职责：配置服务重启。参数解释：descriptor：服务重启描述符。errorMessage：错误消息。 返回值解释：如果成功配置服务重启则返回true，否则返回false。
	{
		errorMessage = string.Empty;
		// Each delay becomes one restart action: delays 5000 and 60000 give
		// 'restart/5000/restart/60000'.
		var actionsArgument = string.Join("/", descriptor.RestartDelaysInMilliseconds.Select(delay => string.Format("restart/{0}", delay))); // 构建操作参数，指定服务崩溃后的重启操作。
		// With a reset period of 86400 this forms 'failure Svc reset= 86400 actions=
		// restart/5000/restart/60000'; reset= is the failure-free period in seconds after which
		// sc.exe clears the failure count.
		var arguments = string.Format("failure {0} reset= {1} actions= {2}", descriptor.ServiceName, descriptor.ErrorFreePeriodUntilResetInSeconds, actionsArgument); // 构建SC命令的参数，用于配置服务重启。
		var exitCode = ProcessHandler.StartProcessAndWait("sc.exe", arguments, null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadErrors, out errorMessage);
		const int SUCCESS_EXIT_CODE = 0;

		if (!string.IsNullOrEmpty(errorMessage) || exitCode > SUCCESS_EXIT_CODE)
		{
			errorMessage = string.Format("Could not configure service restart. Exit code: '{0}'. Service name: '{1}'.", exitCode, descriptor.ServiceName);
			return false;
		}

		return true; // 配置服务重启成功。
	}

	private static bool InternalStopServiceAndWaitUntilServiceHasStopped(string serviceName, TimeSpan timeout, CancellationToken cancellationToken, out string errorMessage)
	{
		errorMessage = string.Empty;
		bool success;

		try
		{
			using (var sc = new ServiceController(serviceName))
			{
				// Refresh makes the Status read below reflect the current state; for an unknown
				// name that read throws InvalidOperationException, handled by the first catch.
				sc.Refresh();

				// Cancellation raised here or at the next check lands in the general catch, so
				// this helper returns false instead of throwing, unlike the start helper.
				cancellationToken.ThrowIfCancellationRequested();

				if (sc.Status == ServiceControllerStatus.Stopped)
					return true;

				cancellationToken.ThrowIfCancellationRequested();

				// A service whose state does not accept a stop control is not sent Stop, yet the
				// wait below still runs, so it succeeds only if the service stops on its own
				// within the timeout.
				if (sc.CanStop)
					sc.Stop();

				// success becomes true only when this wait returns without throwing.
				ServiceControllerExtensions.WaitForStatus(sc, ServiceControllerStatus.Stopped, timeout, cancellationToken);
				success = true;
			}
		}
		catch (InvalidOperationException ex)
		{
			errorMessage = ex.ToLogMessage("Could not stop service with name: '" +
			                               serviceName +
			                               "'." +
			                               " Consider to stop it manually and try again." +
			                               " In some cases an opened service console causes this error." +
			                               " Consider to reboot the operating system and try again.");
			success = false;
		}
		catch (System.ServiceProcess.TimeoutException ex)
		{
			// A wait that exceeds the timeout and throws System.ServiceProcess.TimeoutException
			// gets a timeout-specific message.
			errorMessage = ex.ToLogMessage("Timeout while waiting for service to stop. Service name '" + serviceName + "'.");
			success = false;
		}
		catch (Exception ex)
		{
			errorMessage = ex.ToLogMessage("Could not stop service with name: '" + serviceName + "'.");
			success = false;
		}

		return success;
	}

	private static bool InternalConfigureServiceLogonUser(string serviceName, string userName, string password, out string errorMessage) // 工作职责：配置服务登录用户。参数解释：serviceName：服务的名称。userName：服务登录用户的名称。password：服务登录用户的密码。errorMessage：错误消息。 返回值解释：如果成功配置服务登录用户则返回true，否则返回false。
	{
		// Both user name and password are escaped for embedding inside double quotes; the password
		// is escaped in place and is left out of the failure message.
		password = EncodeParameterArgument(password);

		// obj= gets the name prefixed with '.\', the local machine, so user svcuser becomes obj=
		// ".\svcuser".
		var arguments = "config " + serviceName + " " +
		                "obj= " + '\"' + @".\" + EncodeParameterArgument(userName) + '\"' + " " +
		                "password= " + '\"' + password + '\"';

		// Same success rule as the other sc.exe calls: no error text and an exit code not above
		// zero.
		var exitCode = ProcessHandler.StartProcessAndWait("sc.exe", arguments, null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadErrors, out errorMessage);
		const int SUCCESS_EXIT_CODE = 0;

		if (!string.IsNullOrEmpty(errorMessage) || exitCode > SUCCESS_EXIT_CODE)
		{
			errorMessage = string.Format("Could not configure service. Exit code: '{0}'. Service name: '{1}'. Service user: '{2}'. {3}", exitCode, serviceName, userName, errorMessage);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Encodes an argument for a Windows command line parameter for a process.
	/// </summary>
	/// <param name="argument">The argument to encode.</param>
	/// <returns>The encoded parameter value argument.</returns>
	private static string EncodeParameterArgument(string argument) // 工作职责：对命令行参数的参数进行编码。参数解释：argument：要编码的参数。 返回值解释：编码后的参数值参数。
	{
		// Null and empty values come back unchanged, so callers concatenate them as nothing
		// between their quotes.
		if (string.IsNullOrEmpty(argument))
			return argument;

		// Applies Windows command-line quoting: the inner pass doubles backslashes that precede a
		// double quote and escapes the quote, so a"b becomes a\"b and a\"b becomes a\\\"b. The
		// outer pass doubles trailing backslashes so the caller's closing quote is not escaped, so
		// C:\dir\ becomes C:\dir\\.
		return Regex.Replace(
			Regex.Replace(argument, @"(\\*)\""", @"$1$1\""", RegexOptions.Compiled),
			@"(\\+)$",
			@"$1$1",
			RegexOptions.Compiled
		); // 使用正则表达式对参数进行编码
	}

	#endregion
}

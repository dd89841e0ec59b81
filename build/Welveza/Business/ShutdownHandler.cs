/*
 * Ends the process with a given exit code: it releases the registered mutex, optionally asks the
 * proxy to shut down through the registered pipe server, then calls Environment.Exit. The setters
 * store the pipe server and the mutex in static fields beforehand, and shutdown still proceeds if
 * either was never set.
 */
using System;
using System.Threading;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace WELVEZA.Business
{
	public class ShutdownHandler
	{
		#region Fields

		public const Int32 NormalExit = 0;
		public const Int32 ExitWithError = 1;

		/// <summary>
		/// Guards _welvezaPipeServer so that the setter and the proxy shutdown, which may run on
		/// different threads, never touch it at the same time.
		/// </summary>
		private static readonly Object _pipeServerLock = new Object();

		private static readonly ILogger _logger;

		private static WelvezaPipeServer? _welvezaPipeServer;
		private static Mutex? _welvezaMutex;

		#endregion

		#region Constructor

		static ShutdownHandler()
		{
			_logger = LoggerService.GetInstance().GetLogger(typeof(ShutdownHandler));
		}

		#endregion

		#region Methods

		public static void SetWelvezaPipeServer(WelvezaPipeServer welvezaPipeServer)
		{
			lock (_pipeServerLock)
			{
				_welvezaPipeServer = welvezaPipeServer;
			}
		}

		public static void SetWelvezaMutex(Mutex mutex)
		{
			_welvezaMutex = mutex;
		}

		public static void ShutdownWelvezaAndProxy(Int32 exitCode = NormalExit)
		{
			ShutdownInternal(exitCode, true);
		}

		public static void ShutdownWelveza(Int32 exitCode = NormalExit)
		{
			ShutdownInternal(exitCode, false);
		}

		private static void ShutdownInternal(Int32 exitCode, Boolean shutdownProxy)
		{
			// ReleaseMutex throws if the calling thread does not own the mutex, and the empty
			// catch swallows that so that shutdown still goes on.
			try
			{
				if (_welvezaMutex is not null)
				{
					_welvezaMutex.ReleaseMutex();
				}
			}
			catch
			{
			}


			try
			{
				if (shutdownProxy)
				{
					// The lock keeps SetWelvezaPipeServer from swapping the server while it is
					// read; with none registered, a fresh server tries to reach an unconnected
					// proxy.
					lock (_pipeServerLock)
					{
						if (_welvezaPipeServer != null)
						{
							_welvezaPipeServer.ShutdownConnectedProxyAndCreateNewPipe();
						}
						else
						{
							new WelvezaPipeServer().TryShutdownUnconnectedProxy();
						}
					}

					// Only the proxy path logs the reason, so ShutdownWelveza exits without a log
					// line.
					if (exitCode != NormalExit)
					{
						_logger.Error("[ShutdownInternal] Welveza application will be closed because of an error.");
					}
					else
					{
						_logger.Info("[ShutdownInternal] Welveza application will be closed regularly.");
					}
				}

				// Environment.Exit does not return when it succeeds, so the catch below only logs
				// failures from the proxy shutdown, the logging, or Exit itself.
				Environment.Exit(exitCode);
			}
			catch (Exception ex)
			{
				_logger.Error("[ShutdownInternal] An exception was caught: ", ex);
			}
		}

		#endregion
	}
}

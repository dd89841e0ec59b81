namespace WELVEZA.Business
{
	#region

	using System;
	using System.Threading;
	using System.Windows;
	using System.Windows.Threading;

	using VelnoLin.Tools.Extensions.Logging.Contracts;
	using VelnoLin.Tools.Extensions.Events;
	using VelnoLin.Tools.Extensions.Events.Contracts;

	using Evvovik.Sidexis.Business.Common.Contracts.Events.AcquisitionEvents;

	using WELVEZA.Helper;

	#endregion

	/// <summary> The position where all model logic is joined together. </summary>
	public class ApplicationController
	{
		#region Fields

		/// <summary><see cref="ILogger" /> instance. </summary>
		private readonly ILogger _logger;

		/// <summary><see cref="WelvezaModel" /> instance. </summary>
		private readonly WelvezaModel _welvezaModel;

		/// <summary><see cref="WelvezaInfo" /> instance. </summary>
		private readonly WelvezaInfo _welvezaInfo;

		/// <summary><see cref="WelvezaConfig" /> instance. </summary>
		private readonly WelvezaConfig _welvezaConfig;

		/// <summary><see cref="WelvezaOutput" /> instance. </summary>
		private readonly WelvezaOutput _welvezaOutput;

		/// <summary>
		/// The aim of the lock is also that only one thread can enter the eventWaitHandle at a certain point in time and that WELVEZA process will not terminate wrongly
		/// as it is already sleeping again.
		/// </summary>
		private bool _isSleeping;

		/// <summary> Used for updating "isSleeping" </summary>
		private readonly object _sleepLock;

		private readonly IFenterixEventAggregator _eventAggregator;

		/// <summary>Takotype for caching</summary>
		private string _lastTakeType;

		/// <summary>Pipe Server</summary>
		private WelvezaPipeServer _welvezaPipeServer;

		/// <summary>Pipe Server</summary>
		public WelvezaPipeServer WelvezaPipeServer 
		{
			get
			{
				return this._welvezaPipeServer;
			}
			set
			{
				this._welvezaPipeServer = value;
			}
		}
		#endregion
		/// <summary>
		/// The run.
		/// </summary>
		public void Run()
		{
			Application.Current.Exit += this.app_application_Exit;
			this.Initialize();
		}

		private void Initialize()
		{
			string directoryCheck = FileSystemHelper.AssureExistanceAndWriteAccess(this._welvezaInfo.ConfigFileDirectory, this._welvezaConfig.Config_ImageDataPath);

			// An empty string from the check means every folder exists and is writable; any other
			// text is the error message written to the output file before exiting with code 1.
			if (directoryCheck != string.Empty)
			{
				this._welvezaOutput.WriteFolderAccessErrorToWelvezaOut(directoryCheck);
				ShutdownHandler.ShutdownWelvezaAndProxy(1);
				return;
			}

			// An output file left over from an earlier run is removed so that callers read only
			// results from this run.
			this._welvezaOutput.DeleteWelvezaOutIfExisting();
				
			this.ConnectToWelvezaProxy();

			// On failure the process shuts down with exit code 1 before any result or finish
			// callback has been registered.
			if (!this._welvezaModel.SetupPatientAndOrder())
			{
				this._logger.Error("[Initialize] SetupPatientAndOrder returned with an error.");
				this._welvezaOutput.WriteUnspecifiedErrorToWelvezaOut("An error occurred during initialization of patient and order. See WelvezaServer.log for further information.");
				ShutdownHandler.ShutdownWelvezaAndProxy(1);

				return;
			}

			// The first take type is cached so that ShowWelvezaApplication can tell whether the
			// device models must be refreshed.
			this._lastTakeType = this._welvezaModel.GetCurrentOrdersClassicTakeType();
			this._welvezaModel.SetHandleResultAction(this.HandleResult);

			this._welvezaModel.SetFinishAction(this.Finish);

			// NOTE: The method RefreshXgDeviceModels() has to be called in order to update the device view model. 
			// Otherwise the handling for the direct dental devices seems not to work ...
			this._eventAggregator.GetEvent<DirectDentalDevicesAvailableEvent>().Subscribe(this.OnDirectDentalDevicesAvailable, FenterixThreadOption.UIThread);
			// The subscription is made before publishing, so the availability reply cannot arrive
			// before a handler exists.
			this.RefreshXgDeviceModels();
		}

		/// <summary>
		/// Connect to the welveza proxy.
		/// </summary>
		private void ConnectToWelvezaProxy()
		{
			this.WelvezaPipeServer = new WelvezaPipeServer();
			// The shutdown handler gets the pipe server before Initialize so that a shutdown can
			// reach the proxy from this point on.
			ShutdownHandler.SetWelvezaPipeServer(this.WelvezaPipeServer);
			this.WelvezaPipeServer.Initialize();
		}

		/// <summary>
		/// The handle result.
		/// </summary>
		/// <param name="resultCode">
		/// The result code.
		/// </param>
		/// <param name="mediaBaseModel">
		/// The media base model.
		/// </param>
		/// <param name="filePathImageFile">
		/// The file path image file.
		/// </param>
		private void HandleResult(
			int resultCode, VelnoLin.Business.MediaManagement.Contracts.MediaBase.IMediaBaseModel mediaBaseModel, string filePathImageFile)
		{
			this._welvezaOutput.WriteToWelvezaOutFile(mediaBaseModel, resultCode, filePathImageFile);
		}

		/// <summary>The finish.</summary>
		private void Finish()
		{
			this._welvezaModel.UnregisterPatient();

			this._welvezaModel.UnsubscribeOrderEvents();

			// The pipe is recreated before going to sleep so that a second process can connect and
			// reactivate this one.
			this.WelvezaPipeServer.ShutdownConnectedProxyAndCreateNewPipe();

			this.MinimizeWelvezaApplication();

			this.StartSleepMode();
		}

		/// <summary>The minimize welveza.</summary>
		private void MinimizeWelvezaApplication()
		{

			if (Application.Current.MainWindow != null)
			{
				Application.Current.MainWindow.Hide();
			}
		}

		/// <summary>The start sleep mode.</summary>
		private void StartSleepMode()
		{
			// Only one waiting thread may exist at a time; a second call to Finish while already
			// sleeping returns here without starting another waiter.
			if (!this.SetSleepModeFlag())
			{
				return;
			}

			// The dispatcher has to be captured here on the calling thread; read inside the
			// background thread, CurrentDispatcher would return a new dispatcher for that thread
			// instead of the UI one.
			var dispatcher = Dispatcher.CurrentDispatcher;

			var waitForActivationSignalThread = ThreadHelper.CreateBackgroundThread(() => this.WaitForReactivationSignalThenHandleResult(dispatcher));
			waitForActivationSignalThread.Start();
		}

		/// <summary>
		/// The wait for activation signal millis and terminate if a termination signal arrived meanwhile.
		/// </summary>
		/// <param name="dispatcher">
		/// The dispatcher.
		/// </param>
		private void WaitForReactivationSignalThenHandleResult(Dispatcher dispatcher)
		{
			/* The method HandleWaitResult(...) has to be synchronized with the UIThread by using the dispatcher.
			*/
			var waitResult = this.WaitForReactivationSignal();
			// The flag is cleared on the background thread before the UI work runs, so a later
			// Finish can start a new sleep cycle even while HandleWaitResult is still executing.
			this.ResetSleepModeFlag();
			// Invoke blocks this background thread until HandleWaitResult has run on the UI
			// thread, because that method touches the application, its window and the model.
			dispatcher.Invoke(
				() =>
				{
					this.HandleWaitResult(waitResult);
				});
		}

		/// <summary>
		/// The wait for reactivation signal millis.
		/// </summary>
		/// <returns>
		/// The <see cref="WaitResult"/>.
		/// </returns>
		private WaitResult WaitForReactivationSignal()
		{
			var eventWaitHandleForWelvezaProxy = EventWaitHandleHelper.GetEventWaitHandle("WelvezaProxyEvent");
			// Both handles are reset before waiting so that a signal set before this sleep began
			// cannot wake the process at once.
			eventWaitHandleForWelvezaProxy.Reset();

			var sidexisEventWaitHandle = EventWaitHandleHelper.GetEventWaitHandle("SidexisEvent");
			sidexisEventWaitHandle.Reset();

			// NOTE: If you change the number of wait handles, check the return value below of WaitAny.
			this._logger.Info("[WaitForReactivationOrTerminationSignal] ***** WELVEZA will now go to sleep...");
			int signalReceiveIndex;
			do
			{
				// WaitAny returns the index of the signalled handle in this array, so 0 means the
				// Sidexis handle and 1 the proxy handle; the one-second timeout only makes the
				// loop wake up and wait again, it never ends the sleep by itself.
				signalReceiveIndex = WaitHandle.WaitAny(new WaitHandle[] { sidexisEventWaitHandle, eventWaitHandleForWelvezaProxy }, 1000);
			}
			while (signalReceiveIndex == WaitHandle.WaitTimeout);

			var waitResult = new WaitResult();

			waitResult.EventHandleForWelvezaProxy = eventWaitHandleForWelvezaProxy;
			// Any index other than 0 is treated as a proxy signal, which holds only while the
			// array above contains exactly these two handles in this order.
			waitResult.SignalSource = signalReceiveIndex == 0 ? SignalSource.Sidexis : SignalSource.Welveza;

			return waitResult;
		}

		/// <summary>
		/// The handle wait result.
		/// </summary>
		/// <param name="waitResult">
		/// The wait result.
		/// </param>
		private void HandleWaitResult(WaitResult waitResult)
		{
			if (waitResult.SignalSource == SignalSource.Sidexis)
			{
				this._logger.Info(
					"[HandleWaitResult] WELVEZA was reactivated because a start of SIDEXIS4 process was detected. => WELVEZA will terminate now.");
				// The proxy handle is set before shutting down so that a process waiting on it is
				// released.
				waitResult.EventHandleForWelvezaProxy.Set();
				Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
				return;
			}
			else if (waitResult.SignalSource == SignalSource.Welveza)
			{
				this._logger.Info(
					"[HandleWaitResult] WELVEZA was reactivated by a second WELVEZA process. => WELVEZA will try to do an acquisition.");
				this.ShowWelvezaApplication();
			}
		}

		/// <summary>The show welveza application.</summary>
		private void ShowWelvezaApplication()
		{
			// On reactivation the command line, configuration and folders are read again, because
			// the request comes from a second process and may differ from the first run.
			this._welvezaInfo.InitializePropertiesFromCmdLine();

			this._logger.Info("Directory for Welveza .ini files " + this._welvezaInfo.ConfigFileDirectory + " ");

			this._welvezaConfig.InitializeFromFile();

			string directoryCheck = FileSystemHelper.AssureExistanceAndWriteAccess(this._welvezaInfo.ConfigFileDirectory, this._welvezaConfig.Config_ImageDataPath);

			// NOTE: if there is any error with folder access we directly write it to welveza.out
			if (directoryCheck != string.Empty)
			{
				this._welvezaOutput.WriteFolderAccessErrorToWelvezaOut(directoryCheck);
				ShutdownHandler.ShutdownWelvezaAndProxy(1);
				return;
			}

			this._welvezaOutput.DeleteWelvezaOutIfExisting();

			if (!this._welvezaModel.SetupPatientAndOrder())
			{
				this._logger.Error("[WelvezaModel] SetupPatientAndOrder returned with an error.");
				this._welvezaOutput.WriteUnspecifiedErrorToWelvezaOut("An error occurred during initialization of patient and order. See WelvezaServer.log for further information.");
				ShutdownHandler.ShutdownWelvezaAndProxy(1);
				return;
			}

			// A changed take type needs a device refresh first; acquisition then starts from
			// OnDirectDentalDevicesAvailable when the devices event arrives. With an unchanged
			// take type the cached devices are used and acquisition starts directly.
			if (this._lastTakeType != this._welvezaModel.GetCurrentOrdersClassicTakeType())
			{
				// The take type is cached here so the next reactivation can compare against it.
				this._lastTakeType = this._welvezaModel.GetCurrentOrdersClassicTakeType();

				this.RefreshXgDeviceModels();
			}
			else
			{
				this._welvezaModel.TryToAcquire();
			}
		}

		/// <summary>The refresh xg device models.</summary>
		private void RefreshXgDeviceModels()
		{
			this._logger.Info("[RefreshXgDeviceModels] Event 'DirectDentalIntegrateAvailableDevicesEvent' published.");
			this._eventAggregator.GetEvent<DirectDentalIntegrateAvailableDevicesEvent>()
				.Publish(this._welvezaModel.GetCurrentOrdersClassicTakeType());
		}

		/// <summary>The on direct dental devices available.</summary>
		/// <param name="obj">The obj.</param>
		private void OnDirectDentalDevicesAvailable(object obj)
		{
			this._logger.Info("[OnDirectDentalDevicesAvailable] Event 'DirectDentalDevicesAvailableEvent' received.");

			try
			{
				this._welvezaModel.TryToAcquire();
			}
			catch (Exception)
			{
				this._welvezaOutput.WriteUnspecifiedErrorToWelvezaOut("Unhandled exception occurred during acquisition. See WelvezaServer.log for further information.");
				// The error is written to the output file first so the caller sees a failure, and
				// the exception is then rethrown unchanged.
				throw;
			}
		}

		/// <summary>
		/// The set sleep mode flag.
		/// </summary>
		/// <returns>
		/// The <see cref="bool"/>.
		/// </returns>
		private bool SetSleepModeFlag()
		{
			var lockTaken = false;
			try
			{
				// The lock makes the check of _isSleeping and its update a single step, so two
				// callers cannot both see false and both start a waiting thread.
				Monitor.Enter(this._sleepLock, ref lockTaken);
				if (this._isSleeping)
				{
					return false;
				}

				this._isSleeping = true;
				return true;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(this._sleepLock);
				}
			}
		}

		/// <summary>
		/// The reset sleep mode flag.
		/// </summary>
		private void ResetSleepModeFlag()
		{
			var lockTaken = false;
			try
			{
				Monitor.Enter(this._sleepLock, ref lockTaken);
				this._isSleeping = false;

				return;
			}
			finally
			{
				// Ensure that the lock is released.
				if (lockTaken)
				{
					Monitor.Exit(this._sleepLock);
				}
			}
		}

		#region Event handling

		/// <summary>The app application_ exit.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The event args.</param>
		private void app_application_Exit(object sender, ExitEventArgs eventArgs)
		{
			this._logger.Info("WELVEZA is terminating.");
		}
		#endregion


	}
}

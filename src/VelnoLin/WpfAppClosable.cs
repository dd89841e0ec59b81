/*
 * Keeps the WPF main window from closing while any attached stakeholder objects, using two
 * ClosablePattern registries, one for patient closing and one for app closing. The app counts as
 * closable only when neither registry objects. A one-second DispatcherTimer polls that state and
 * grays or re-enables the window's system-menu Close item, while the main window's Closing handler
 * cancels close attempts directly. If no main window exists at construction, hooking waits for an
 * Activated event that finds one.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using VelnoLin.Business.PatientManagement.Contracts;
using IClosable = VelnoLin.Tools.Types.IClosable;
using VelnoLin.Shell.Contracts;
using System.ComponentModel;
using Application = System.Windows.Application;
using Action = System.Action;

namespace VelnoLin
{
	public sealed class WpfAppClosable : IPatientClosable, IAppClosable
	{
		private const string USER32_DLL_NAME = @"user32.dll";

		private const UInt32 MF_BYCOMMAND = 0x00000000;
		private const UInt32 MF_GRAYED = 0x00000001;
		private const UInt32 SC_CLOSE = 0xF060;
		private const UInt32 MF_ENABLED = 0x00000000;

		[DllImport(USER32_DLL_NAME)]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, Boolean bRevert);

		[DllImport(USER32_DLL_NAME)]
		private static extern Boolean EnableMenuItem(IntPtr hMenu, UInt32 uIDEnableItem, UInt32 uEnable);


		 private readonly Application _application;
		 private readonly object _hockLock = new object();
		 private readonly ClosablePattern _patientClosable = new ClosablePattern();
		 private readonly ClosablePattern _appClosable = new ClosablePattern();

		/// <summary>
		/// Last state applied to the system menu; it starts true, matching an ungrayed Close item,
		/// so ticks change nothing until something objects.
		/// </summary>
		private bool _currentClosabilityState;
		private bool _isHookedToMainWindow;

		public WpfAppClosable(Application application)
		{
			_application = application;
			_currentClosabilityState = true;

			var timer = new DispatcherTimer {Interval = new TimeSpan(0, 0, 1)};
			timer.Tick += (s, e) =>
			              {
			              	ChangeAppClosabilityTo(IsPatientClosable() && IsAppClosable());
			              };
			timer.Start();

			// Without a main window yet, the Closing handler cannot be attached here, so attaching
			// is retried on each activation.
			if (_application.MainWindow == null)
				_application.Activated += HookUpToMainWindowOnActivated;
			else
			{
				_application.MainWindow.Closing += OnClosing;
				_isHookedToMainWindow = true;
			}
		}

		public void AttachPatientClosingStakeholder(IClosable stakeholder)
		{
			_patientClosable.Attach(stakeholder);
		}

		public void DetachPatientClosingStakeholder(IClosable stakeholder)
		{
			_patientClosable.Detach(stakeholder);
		}

		public bool IsPatientClosable()
		{
			return !_patientClosable.IsObjected();
		}


		public void AttachAppClosingStakeholder(IClosable stakeholder)
		{
			_appClosable.Attach(stakeholder);
		}

		public void DetachAppClosingStakeholder(IClosable stakeholder)
		{
			_appClosable.Detach(stakeholder);
		}

		public bool IsAppClosable()
		{
			return !_appClosable.IsObjected() && !_patientClosable.IsObjected();
		}



		private void HookUpToMainWindowOnActivated(object sender, EventArgs e)
		{
			lock (_hockLock)
			{
				// The flag and the lock keep OnClosing from being attached twice.
				if (_isHookedToMainWindow)
					return;
				if (_application.MainWindow == null)
					return;

				_application.MainWindow.Closing += OnClosing;
				// Unsubscribing stops later activations from re-running this check.
				_application.Activated -= HookUpToMainWindowOnActivated;
				_isHookedToMainWindow = true;
			}
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			e.Cancel = !IsAppClosable();
		}

		private void ChangeAppClosabilityTo(bool value)
		{
			// The menu is touched only on a transition, so the Win32 calls run once per change
			// rather than every second.
			if (value == _currentClosabilityState)
				return;

			var mainWindow = Application.Current.MainWindow;
			// Returning before updating the stored state makes the next tick retry the change.
			if (mainWindow == null)
				return;
			var windowHandle = new WindowInteropHelper(mainWindow).Handle;
			var systemMenu = GetSystemMenu(windowHandle, false);

			var state = value ? MF_ENABLED : MF_GRAYED;
			// MF_BYCOMMAND makes SC_CLOSE be read as a command id rather than a menu position.
			EnableMenuItem(systemMenu, SC_CLOSE, MF_BYCOMMAND | state);

			// Queued on the window's dispatcher so command CanExecute bindings are re-evaluated
			// against the new state.
			_application?.MainWindow?.Dispatcher?.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
			_currentClosabilityState = value;
		}
	}
}

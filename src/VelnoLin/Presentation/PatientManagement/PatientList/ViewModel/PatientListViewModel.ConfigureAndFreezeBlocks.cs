using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Newtonsoft.Json;

using VelnoLin.Business.PatientManagement.Contracts.PatientList;
using VelnoLin.Business.UserManagement.Contracts.UserSetting;
using VelnoLin.Data.Dto.LowLevelData.PatientList;
using VelnoLin.Data.Dto.LowLevelData.PatientList.Filter;
using VelnoLin.Fundamentals.UI.Controls.Sessions;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Command;
using VelnoLin.Presentation.Controls.Custom.DataGrid;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientDetail.ViewModel;
using VelnoLin.Presentation.PatientManagement.Contracts.PatientList.ViewModel;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Logging;

namespace VelnoLin.Presentation.PatientManagement.PatientList.ViewModel;

/// <summary>
/// Das ViewModel für die PatientenListe
/// </summary>
public sealed partial class PatientListViewModel : IPatientListViewModel, INotifyPropertyChanged, IDisposable
	{
	private int _configuringBlockCounter;
	private readonly ManualResetEvent _initializeCompleteWaitHandle;
	private int _frozenViewPortBlockCounter;

	/// <summary>
	/// Setzt nach Abschluss der Konfiguration einen Wert, der angibt ob das ViewModel neu vom
	/// DataProvider
	/// synchronisiert werden muss.
	/// <para>Diese Methode steuert zudem den IsUpdating
	/// Status der UI.</para>
	/// </summary>
	/// <param name="needRefresh">Refresh-Parameter</param>
	private void CompleteConfiguration(bool? needRefresh)
		{
		void ConfigureComplete()
			{
			lock (_initializeCompleteWaitHandle)
				{
				_configuringBlockCounter--;
				// The wait handle is signalled only when every pending configuration has
				// completed; nested calls each add one and each queued completion removes one.
				if (_configuringBlockCounter == 0)
					{
					try
						{
						_initializeCompleteWaitHandle.Set();
						}
					catch (ObjectDisposedException)
						{
						// Signalling after disposal is ignored, since the view model is already
						// gone and no caller awaits this completion.
						return;
						}
					}
				}

			if (needRefresh != null)
				{
				NeedRefresh = (bool)needRefresh;
				}

			// IsUpdating is cleared on every completion, even while other configurations are still
			// pending.
			IsUpdating = false;
			}

		bool lockIsTaken = false;
		try
			{
			Monitor.Enter(_initializeCompleteWaitHandle, ref lockIsTaken);
			_configuringBlockCounter += 1;
			}
		finally
			{
			if (lockIsTaken)
				{
				Monitor.Exit(_initializeCompleteWaitHandle);
				}
			}

		// The counter is raised now, under the lock, but lowered only later on the dispatcher at
		// Loaded priority, so the wait handle stays unsignalled until the UI has processed pending
		// layout work.
		Dispatcher.BeginInvoke((Action)ConfigureComplete, DispatcherPriority.Loaded, null);
		}

	/// <summary>
	/// Verringert den Atomic-Zähler für FrozenViewport und setzt die Eigenschaft NeedRefresh
	/// (fordert eine aktualisierung der Sicht an)
	/// </summary>
	/// <param name="needRefresh">Refresh-Parameter</param>
	private void UnfreezeViewPort(bool? needRefresh)
		{
		void ResetViewPort()
			{
			Interlocked.Decrement(ref _frozenViewPortBlockCounter);
			if (needRefresh != null)
				{
				NeedRefresh = (bool)needRefresh;
				}
			}

		// Background priority lets queued input and rendering run before the frozen area is
		// released.
		Dispatcher.BeginInvoke((Action)ResetViewPort, DispatcherPriority.Background, null);
		}

	private async Task PrepareForViewOperationAsync(bool clearCache, bool background,
					ScrollBehaviour desiredScrollBehaviour, CancellationToken cancellationToken)
		{
		// The cache is cleared before the view operation so it rebuilds from fresh data.
		if (clearCache == true)
			{
			DataProvider.ClearCache();
			}

		// A background request is not forced; the first argument is the inverse of background.
		await PrepareForViewOperationAsync(!background, background, NavigationBehaviourRequestReason.User, desiredScrollBehaviour, cancellationToken)
			.ConfigureAwait(false);
		}
    }

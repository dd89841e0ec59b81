/*
 * Runs the swapping dialog: it loads the scan's viewset metadata into an instance view model,
 * preselects an item and puts the instance into the swapping submode. The Submode property and the
 * instance's Submode are kept equal in both directions: the setter pushes values to the instance,
 * and HandlePropertyChanged pulls changes back from it. Apply locks user input and saves on a
 * task, then closes the dialog and releases the lock through continuations, while preview
 * rendering runs on its own thread. Cancel and a successful save both detach from the instance's
 * PropertyChanged event before the dialog is left.
 */
namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Threading.Tasks;
    using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
    using Common.Viewsets.Interfaces;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.Viewset;
    using VelnoLin.Infrastructure.Core.Assertions;
    using VelnoLin.Presentation.Common;
    using VelnoLin.Presentation.Common.Commands;
    using VelnoLin.Presentation.Common.Contracts;
    using VelnoLin.Shell.Contracts.UserInput;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using Viewsets;
    using Viewsets.Enums;
    using Viewsets.Extensions;
    using Viewsets.ViewModels;

    /// <summary>
    /// The view model of the view, which is used for showing and interacting with the swapping view.
    /// </summary>
    public sealed class SwappingViewModel :
        ViewModelBase
    {
        #region Construction and Destruction

        private const string DEFAULT_NAME_FOREGROUND_ICON_RENDERING_THREAD = "ForegroundIconRenderingThread";

        /// <summary>
        /// Creates a new instance of a <see cref="SwappingViewModel"/>.
        /// </summary>
        public SwappingViewModel(
            Action<IDisposable> closeDialog,
            Action<ViewsetChangedPayload> updateCallback,
            IUserInputController userInputController,
            ILoggerService loggerService,
            IViewsetRepository viewsetRepository,
            IViewboxRenderStrategy viewboxRenderStrategy,
            IViewsetMutationService viewsetMutationService,
            IScanModel scanModel,
            Guid preselectedGuid)
        {
            // Only these five are checked; updateCallback and userInputController are not, and a
            // null userInputController first fails inside OnApply.
            Assertion.NotNull(closeDialog, () => closeDialog);
            Assertion.NotNull(viewsetMutationService, () => viewsetMutationService);
            Assertion.NotNull(viewsetRepository, () => viewsetRepository);
            Assertion.NotNull(viewboxRenderStrategy, () => viewboxRenderStrategy);
            Assertion.NotNull(scanModel, () => scanModel);

            _closeDialog = closeDialog;
            _updateCallback = updateCallback;
            _userInputController = userInputController;
            // The logger is null when no logger service is given, which is why later logging calls
            // mostly use the null-conditional operator.
            _logger = loggerService?.GetLogger(GetType());
            _viewsetMutationService = viewsetMutationService;
            ScanModel = scanModel;

            // The cast requires the loader to return the concrete InstanceViewModel; any other
            // implementation throws InvalidCastException here.
            _instance = (InstanceViewModel) viewsetRepository.LoadMetadata(ScanModel).GetInstanceFromData(viewboxRenderStrategy);
            _instance.IsFitToRoiEnabled = true;
            // Prefers the item whose image matches preselectedGuid, falls back to the first item,
            // and leaves the selection null when the viewset has no items.
            _instance.SelectedViewsetItem = _instance.ViewsetItems.FirstOrDefault(item => item.ImageGuid == preselectedGuid) ??
                                                     _instance.ViewsetItems.FirstOrDefault();
            _instance.PropertyChanged += HandlePropertyChanged;
            Submode = Submode.Swapping;
            // Sets the instance directly as well, so it holds Swapping whether or not the setter's
            // action ran for this value.
            _instance.Submode = Submode;

            Apply = new FenterixUICommand(OnApply);
            Cancel = new FenterixUICommand(OnCancel);
        }

        #endregion

        #region Members

        private Submode _submode;

        internal Submode Submode
        {
            get { return _submode; }

            set
            {
                // The passed action mirrors each new value onto the instance, which is one half of
                // the two-way sync with HandlePropertyChanged.
                CompareSetRaiseProperty(ref _submode, value, null, () =>
                {
                    _instance.Submode = value;
                }, () => Submode);
            }
        }

        #endregion

        #region Properties

        public IScanModel ScanModel { get; }

        public IInstanceViewModel Instance => _instance;

        #endregion

        #region Commands

        public IFenterixUICommand Apply { get; }
        public IFenterixUICommand Cancel { get; }

        #endregion

        #region Helpers

        #region Methods

        /// <summary>
        /// Despite the name, this method does not return a task; it starts a thread and returns at
        /// once, so callers cannot wait for or observe the rendering.
        /// </summary>
        private static void CreateOrRefreshPreviewImageAsync(ILogger logger, IScanModel scanModel)
        {
            var rednerThread = new Thread(PerformPreviewImageRendering)
            {
                Name = DEFAULT_NAME_FOREGROUND_ICON_RENDERING_THREAD
            };

            // The thread is a non-background thread in a single-threaded apartment, so rendering
            // code that needs STA can run, and the process stays alive until it ends.
            rednerThread.SetApartmentState(ApartmentState.STA);
            rednerThread.Start(new Tuple<ILogger, IScanModel>(logger, scanModel));
        }

        private static void PerformPreviewImageRendering(object state)
        {
            var parameters = state as Tuple<ILogger, IScanModel>;
            var logger = (state as Tuple<ILogger, IScanModel>)?.Item1;
            var scanModel = parameters?.Item2;

            try
            {
                if (scanModel != null)
                {
                    scanModel.CreateOrRefreshPreviewImage();
                    logger?.Info("Creating/Refreshing of the preview image for the concerned viewset has been finished successfully.");
                }
                else
                {
                    logger?.Warn("Creating/Refreshing of the preview image for the concerned viewset has not been executed, as the given scan model is null.");
                }
            }
            catch (ThreadAbortException ex)
            {
                // Cancels the pending abort so the thread finishes normally after logging instead
                // of rethrowing at the end of the catch block.
                Thread.ResetAbort();
                logger?.Error("Creating/Refreshing of the preview image for the concerned viewset failed due to a thread abort exception. Thread abortion has been reset.", ex);
            }
            catch (Exception ex)
            {
                logger?.Error("Creating/Refreshing of the preview image for the concerned viewset failed due to an exception.", ex);
            }
        }

        #endregion

        #region Commands

        private void OnApply()
        {
            // The returned lock must be disposed exactly once, either by the second continuation
            // or by the catch block below.
            var disposable = _userInputController.LockWithProgress();

            try
            {
                var handOverDisposable = disposable;
                // The task is created cold and only runs when Start is called after both
                // continuations are attached.
                var saveTask = new Task(() =>
                {
                    _viewsetMutationService.UpdateViewset(ScanModel, Instance.TransformInstanceBack(), true);

                    CreateOrRefreshPreviewImageAsync(_logger, ScanModel);

                    // Detaching here, after the save succeeds, stops instance changes from
                    // reaching this view model once the dialog closes.
                    _instance.PropertyChanged -= HandlePropertyChanged;

                    // BeginInvoke runs the callback asynchronously without waiting; the order
                    // position falls back to 0 when no item is selected.
                    _updateCallback?.BeginInvoke(
                        new ViewsetChangedPayload(ScanModel.Guid, _instance.SelectedViewsetItem?.OrderPosition ?? 0, true),
                        null, null);
                });

                // Continuations run whether or not the save task faulted, so input is always
                // unlocked; an exception from the save is logged and the dialog stays open.
                saveTask
                    .ContinueWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            _logger?.Error("An exception occurred while saving the made changes. See exception for details.", task.Exception);
                            return;
                        }

                        // Passes the externally assigned Disposable property, not the input lock,
                        // to the close action.
                        _closeDialog.Invoke(Disposable);
                    })
                    .ContinueWith(task =>
                    {
                        handOverDisposable.Dispose();
                    });

                saveTask.Start();
            }
            catch (Exception ex)
            {
                // Reached only when setting up or starting the task throws synchronously; failures
                // inside the task are handled by the continuation instead.
                _logger.Error($"An exception occurred while trying to apply the made changes. See exception for details.", ex);

                disposable.Dispose();

                throw;
            }
        }

        /// <summary>
        /// Set by the owner of the dialog and handed unchanged to the close action by both Apply
        /// and Cancel.
        /// </summary>
        public IDisposable Disposable { get; set; }

        private void OnCancel()
        {
            _instance.PropertyChanged -= HandlePropertyChanged;

            _closeDialog.Invoke(Disposable);
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (nameof(Submode) == e.PropertyName)
            {
                // The inequality check ends the round trip: setting Submode pushes to the
                // instance, which may raise this event again, but the values then match.
                if (Submode != _instance.Submode)
                {
                    Submode = _instance.Submode;
                }
            }
        }

        #endregion

        #region Fields

        private readonly InstanceViewModel _instance;
        private readonly Action<IDisposable> _closeDialog;
        private readonly Action<ViewsetChangedPayload> _updateCallback;
        private readonly IUserInputController _userInputController;
        private readonly ILogger _logger;
        private readonly IViewsetMutationService _viewsetMutationService;

        #endregion

        #endregion
    }
}

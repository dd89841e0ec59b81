using System;
using Evvovik.GrayScaleEditor.Models;
using Evvovik.GrayScaleEditor.ViewModels;
using Evvovik.GrayScaleEditor.Views;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// Opens the grey-scale editor for a volume (e.g. a third-party volume before import) in a modal dialog: the
    /// axial and the TSA slice and the 3D view of the volume with its window; applying stores the window in the
    /// volume and hands the volume on through the token, cancelling restores it. Either closes the dialog.
    /// </summary>
    internal sealed class GrayScaleAdjusterCapability : IGrayScaleAdjusterCapability
    {
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IDialogService _dialogService;

        public GrayScaleAdjusterCapability(ISidexisMediaFrameFactory mediaFrameFactory, ChangeViewContextMenuHelper changeViewContextMenuHelper,
            IMediaFrameViewModelFactory mediaFrameViewModelFactory, IUIDispatcherContext dispatcherContext, IDialogService dialogService)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _dispatcherContext = dispatcherContext;
            _dialogService = dialogService;
            Id = Guid.NewGuid();
        }

        public Guid Id { get; }

        public string Description => nameof(GrayScaleAdjusterCapability);

        public bool CanExecute(IVolumeModel inputValue)
        {
            return inputValue != null;
        }

        public void Execute(IVolumeModel inputValue, ProcessingToken<IVolumeModel> continuationFunction)
        {
            var callback = new CallbackWrapper();
            var model = new GrayScaleEditorModel(_mediaFrameFactory, _changeViewContextMenuHelper, inputValue, continuationFunction, callback);
            var viewModel = new GrayScaleEditorViewModel(model, _mediaFrameViewModelFactory, inputValue, SelectedFrames.All, _dispatcherContext);
            var dialog = _dialogService.CreateModalDialog(new GrayScaleEditorView(viewModel));
            callback.Callback = _ => dialog.Close();
            dialog.Show();
        }
    }
}

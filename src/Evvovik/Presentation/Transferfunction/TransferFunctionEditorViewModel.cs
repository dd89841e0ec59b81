/*
 * Backs the transfer-function editor. It exposes the editor model's transfer functions as view
 * models with rendered previews, the cancel and confirm commands, and the bone value shift range
 * and value, all read through the current Model. Setting Model rebuilds the commands, clears the
 * list on the UI dispatcher and starts InitViewModel on a task. That task gives the model's 3D
 * frame to Perspective3DViewModel and renders a 512×512 preview for each transfer function on a
 * below-normal-priority scheduler. A finished preview is added only while Model is still the one
 * that started the work, and choosing SelectedTransferFunction sends its model to both the 3D view
 * and the editor model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Tasks;
using Evvovik.Business.TransferFunctionEditor.Contracts;
using Evvovik.Presentation.TransferFunctionEditor;
using Evvovik.Presentation.TransferFunctionEditor.Contracts;
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.TransferFunctionEditor.Resources.Properties;

// ReSharper disable ExplicitCallerInfoArgument

namespace Evvovik.Presentation.Transferfunction
{
    public class TransferFunctionEditorViewModel : ViewModelBase, ITransferFunctionEditorViewModel
    {
        /// <summary>
        /// Static, so every instance of this view model shares one editor model, and the check in
        /// InitViewModel compares against this shared field.
        /// </summary>
        private static ITransferFunctionEditorModel _model;
        private readonly IRenderService _renderService;
        private readonly ISidexisMediaFrameFactory _mediaFrameFactory;
        /// <summary>
        /// Changed only inside _dispatcherContext.BeginInvoke calls: it is cleared when Model is
        /// set and filled as previews finish.
        /// </summary>
        private readonly ObservableCollection<ITransferFunctionViewModel> _transferFunctions;
        private TransferFunctionViewModel _selectedTransferFunction;
        private IFenterixUICommand _cancelCommand;
        private IFenterixUICommand _confirmCommand;
        private IUIDispatcherContext _dispatcherContext;

        #region Ctr

        public TransferFunctionEditorViewModel(
            IMediaFrameVol3DViewModel perspective3DViewModel,
            IRenderService renderService, 
            ISidexisMediaFrameFactory mediaFrameFactory, 
            IUIDispatcherContext dispatcherContext)
        {
            _dispatcherContext = dispatcherContext;
            _renderService = renderService;
            _mediaFrameFactory = mediaFrameFactory;
            Assertion.NotNull(perspective3DViewModel, () => perspective3DViewModel);

            _transferFunctions = new ObservableCollection<ITransferFunctionViewModel>();
            Perspective3DViewModel = perspective3DViewModel;
        }

        #endregion Ctr

        #region Properties

        public IEnumerable<ITransferFunctionViewModel> TransferFunctions
        {
            get { return _transferFunctions; }
        }

        public TransferFunctionViewModel SelectedTransferFunction
        {
            get { return _selectedTransferFunction; }
            // Raises the change notification first, then gives the chosen function's model to the
            // 3D view and to the editor model.
            set
            {
                CompareSetRaiseProperty(ref _selectedTransferFunction, value, () => SelectedTransferFunction);
                Perspective3DViewModel.TransferFunction = _selectedTransferFunction.Model;
                Model.SelectedTransferFunctionModel = _selectedTransferFunction.Model;
            }
        }

        public ITransferFunctionEditorModel Model
        {
            get { return _model; }
            // A null model leaves both commands null. Preview building runs on a separate task, so
            // the setter returns before any preview exists.
            set
            {
                _model = value;
                CancelCommand = _model == null ? null : new FenterixUICommand(o => _model.Cancel());
                ConfirmCommand = _model == null ? null : new FenterixUICommand(o => _model.Confirm());
                _dispatcherContext.BeginInvoke(() => _transferFunctions.Clear());
                // The bone shift's range and value read through the model: the view bound them before it was set.
                RaisePropertyChanged(() => BoneShiftMinValue);
                RaisePropertyChanged(() => BoneShiftMaxValue);
                RaisePropertyChanged(() => BoneValueShift);
                Task.Factory.StartNew(InitViewModel);
            }
        }

        public IMediaFrameVol3DViewModel Perspective3DViewModel { get; private set; }

        public IFenterixUICommand CancelCommand
        {
            get { return _cancelCommand; }
            private set { CompareSetRaiseProperty(ref _cancelCommand, value, () => CancelCommand); }
        }

        public IFenterixUICommand ConfirmCommand
        {
            get { return _confirmCommand; }
            private set { CompareSetRaiseProperty(ref _confirmCommand, value, () => ConfirmCommand); }
        }

        public double BoneShiftMaxValue { get { return Model.MediaFramePerspective3D.BoneValueShiftRange.Maximum; } }

        public double BoneShiftMinValue { get { return Model.MediaFramePerspective3D.BoneValueShiftRange.Minimum; } }

        public double BoneShiftDefaultValue { get { return Model.MediaFramePerspective3D.BoneValueShiftRange.DefaultValue; } }

        public double BoneValueShift
        {
            get { return Model.MediaFramePerspective3D.BoneValueShift; }
            set { Model.MediaFramePerspective3D.BoneValueShift = value; }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Captures the model first so the queued additions can tell whether Model has changed
        /// since. Nothing is rendered when there is no transfer-function list. Each preview comes
        /// from a new 3D frame that the factory builds from the volume root with one transfer
        /// function.
        /// </summary>
        private void InitViewModel()
        {
            var currentModel = Model;
            Perspective3DViewModel.Model = Model == null ? null : Model.MediaFramePerspective3D;

            var tfs = Model.GetValueOrDefault(i => i.TransferFunctionModels, null);
            var mediaRoot = Perspective3DViewModel.Model.MediaRoot;

            if (tfs != null)
            {
                // Materialised once so that the titles and the render loop work on the same
                // models.
                var tfModels = tfs as IList<ITransferFunctionModel> ?? tfs.ToList();
                AddTitleToColorAndGrayscalePresets(tfModels.ToList());

                Task.Factory.StartNew(() =>
                {
                    foreach (var localtf in tfModels)
                    {
                        var perspective3D = _mediaFrameFactory.CreatePerspective3DFrame(mediaRoot as IVolumeModel);
                        perspective3D.TransferFunction = localtf;
                        perspective3D.Width = 512;
                        perspective3D.Height = 512;
                        BitmapSource preview = _renderService.Render(perspective3D, new Size(512, 512));

                        // Results reach the collection through the dispatcher; a result for a
                        // model that has since been replaced is dropped.
                        _dispatcherContext.BeginInvoke(() =>
                        {
                            if (ReferenceEquals(_model, currentModel))
                            {
                                _transferFunctions.Add(new TransferFunctionViewModel(localtf, preview));
                            }
                        });
                    }
                }, CancellationToken.None, TaskCreationOptions.None, CustomTaskSchedulers.BelowNormalPriorityScheduler);
            }
        }

        /// <summary>
        /// Sets titles only when there are exactly two presets: the first becomes the colour preset
        /// and the last the greyscale preset. Any other count leaves the titles unchanged. The list
        /// passed in is a copy, but it holds the same model objects, so the titles stay set.
        /// </summary>
        private static void AddTitleToColorAndGrayscalePresets(List<ITransferFunctionModel> models)
        {
            if (models.Count().Equals(2))
            {
                models.First().Title = Resources.ColorPresetTitle;
                models.Last().Title = Resources.GreyscalePresetTitle;
            }
        }

        #endregion Private Methods
    }
}

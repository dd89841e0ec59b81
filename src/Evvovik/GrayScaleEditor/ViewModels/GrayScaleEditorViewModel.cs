/*
 * Lets the user pick a grayscale window for a volume, shows preview frames and a log-scaled
 * histogram, and writes the chosen window back to the volume. The constructor reads the volume's
 * current adjustment into an absolute voxel-value range, starts building the histogram bitmap on a
 * worker thread, creates the previews and then attaches the model. Relative values arrive through
 * ApplyRelativeValues, are stored as an absolute range and are written straight to the volume.
 * Apply, Cancel and Reset delegate to the model, and after Apply or Cancel all three commands are
 * replaced with disabled ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Processing;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.Interaction;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Presentation.Common;

using Evvovik.GrayScaleEditor.Models;
using Evvovik.GrayScaleEditor.Properties;

namespace Evvovik.GrayScaleEditor.ViewModels
{
    internal sealed class GrayScaleEditorViewModel : ViewModelBase<GrayScaleEditorModel>
    {
        #region Constant Values

        /// <summary>
        /// Priority given to the zoom interactor that CreateViewModel adds to every preview.
        /// </summary>
        private const double PRIORITY_VALUE = 0.1337;

        #endregion // Constant Values

        #region Fields

        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly VelnoLin.Business.MediaManagement.Contracts.MediaBase.IVolumeModel _volume;
        private readonly SelectedFrames _selectedFrames;
        /// <summary>
        /// Number of distinct voxel values, 2 raised to the volume's bits per voxel; used to turn
        /// relative window values into absolute ones and back.
        /// </summary>
        private readonly double _maximum;

        private bool _isUsedAsTool;
        /// <summary>
        /// Window bounds in absolute voxel values (lower, upper); while it is null, Center and
        /// every Relative property return 0.
        /// </summary>
        private Tuple<double, double> _range;
        private IMediaFrameViewModel _previewImageLeft;
        private IMediaFrameViewModel _previewImageMiddle;
        private IMediaFrameViewModel _previewImageRight;
        private bool _showCutAreas;
        private BitmapFrame _histogramImage;

        #endregion // Fields

        #region Properties

        public bool IsUsedAsTool
        {
            get
            {
                return _isUsedAsTool;
            }
            set
            {
                CompareSetRaiseProperty(ref _isUsedAsTool, value, () => IsUsedAsTool);
            }
        }

        public bool ShowCutAreas
        {
            get
            {
                return _showCutAreas;
            }

            // The model's interaction mode is set on every assignment, even when the value does
            // not change.
            set
            {
                _showCutAreas = value;

                Model.SetInteractionMode(value);

                CompareSetRaiseProperty(ref _showCutAreas, value, () => ShowCutAreas);
            }
        }

        public IMediaFrameViewModel PreviewImageLeft
        {
            get
            {
                return _previewImageLeft;
            }
            set
            {
                CompareSetRaiseProperty(ref _previewImageLeft, value, () => PreviewImageLeft);
            }
        }

        public IMediaFrameViewModel PreviewImageMiddle
        {
            get
            {
                return _previewImageMiddle;
            }
            set
            {
                CompareSetRaiseProperty(ref _previewImageMiddle, value, () => PreviewImageMiddle);
            }
        }

        public IMediaFrameViewModel PreviewImageRight
        {
            get
            {
                return _previewImageRight;
            }
            set
            {
                CompareSetRaiseProperty(ref _previewImageRight, value, () => PreviewImageRight);
            }
        }

        public double BoneValueShift
        {
            // Only works when the right preview's model is a 3D volume frame; otherwise the getter
            // returns 0 and the setter does nothing.
            get { return (PreviewImageRight?.Model as VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameVol3DModel)?.BoneValueShift ?? 0.0; }
            set
            {
                var vol3D = PreviewImageRight?.Model as VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameVol3DModel;
                if (vol3D != null)
                {
                    vol3D.BoneValueShift = value;
                }
            }
        }

        public VelnoLin.Tools.Types.RangeWithDefault<double> BoneValueShiftRange
        {
            // Null unless the right preview's model is a 3D volume frame.
            get { return (PreviewImageRight?.Model as VelnoLin.Business.MediaManagement.Contracts.MediaFrame.IMediaFrameVol3DModel)?.BoneValueShiftRange; }
        }

        public BitmapFrame HistogramImage
        {
            get
            {
                return _histogramImage;
            }
            set
            {
                CompareSetRaiseProperty(ref _histogramImage, value, () => HistogramImage);
            }
        }

        public double Center
        {
            // Absolute midpoint of the window, for example 2048 for the range (1536, 2560).
            get { return (_range?.Item1 + _range?.Item2) * 0.5 ?? 0.0; }
        }

        /// <summary>
        /// The lower bound divided by _maximum.
        /// </summary>
        public double RelativeMinValue
        {
            get { return _range?.Item1 / _maximum ?? 0.0; }
        }

        /// <summary>
        /// The upper bound divided by _maximum.
        /// </summary>
        public double RelativeMaxValue
        {
            get { return _range?.Item2 / _maximum ?? 0.0; }
        }

        /// <summary>
        /// Window width as a fraction of _maximum, for example (2560 − 1536) / 4096 = 0.25 for a
        /// 12-bit volume.
        /// </summary>
        public double RelativeWidth
        {
            get { return (_range?.Item2 - _range?.Item1) / _maximum ?? 0.0; }
        }

        public double RelativeCenter
        {
            // Window midpoint as a fraction of _maximum; for the range (1536, 2560) with 4096 this
            // gives 0.5.
            get { return (_range?.Item1 + _range?.Item2) / 2 / _maximum ?? 0.0; }
        }

        public string PercentSymbol
        {
            get { return Properties.Resources.PercentSymbol; }
        }

        public IFenterixCommand Apply { get; private set; }

        public IFenterixCommand Cancel { get; private set; }

        public IFenterixCommand Reset { get; private set; }

        #endregion // Properties

        #region Events

        public event EventHandler<EventArgs> ResetDone;

        #endregion // Events

        #region Constructors

        /// <summary>
        /// Order matters: _maximum must exist before the range is scaled, and the bone shift can
        /// only be pushed after CreatePreviewImages has produced the right preview.
        /// </summary>
        public GrayScaleEditorViewModel(GrayScaleEditorModel grayScaleEditorModel, IMediaFrameViewModelFactory mediaFrameViewModelFactory, VelnoLin.Business.MediaManagement.Contracts.MediaBase.IVolumeModel volume, SelectedFrames selectedFrames, IUIDispatcherContext dispatcherContext)
        {
            Model = grayScaleEditorModel;

            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _volume = volume;
            _selectedFrames = selectedFrames;

            // A 12-bit volume gives 4096; with no volume the exponent falls back to 1, giving 2.
            _maximum = Math.Pow(2.0, _volume?.DataBitsPerVoxel ?? 1.0);

            // Build histogram image async
            Task.Run(() =>
            {
                var histogram = volume.CreateHistogram(1);

                var histoImage = BuildHistogramImage(histogram);

                // HistogramImage is bound to the UI, so when the worker thread is not the UI
                // thread the assignment is posted to the dispatcher.
                if (dispatcherContext.IsDispatchRequired)
                {
                    dispatcherContext.BeginInvoke(() =>
                    {
                        HistogramImage = histoImage;
                    });
                }
                else
                {
                    HistogramImage = histoImage;
                }
            });

            _range = SetCutSection(volume.EffectiveGrayscaleAdjustment, _maximum);
            // This call reads the stored bone shift and also rewrites the volume's adjustment with
            // a fixed 1600. The returned value is assigned through the BoneValueShift setter,
            // which only has an effect once PreviewImageRight exists, so after the previews.
            var boneShift = InitializeBoneShift(volume);

            CreatePreviewImages(_selectedFrames);
            BoneValueShift = boneShift;
            AttachModel(Model);
        }


        /// <summary>
        /// Draws one 4-pixel-wide light gray bar per bin on a 1024×320 canvas with a log10 height
        /// scale. For example, with a maximum count of 1000 (log 3), a bin of 100 has its top at
        /// 320 − 320·2/4 = 160, and the largest bin reaches y = 80.
        /// </summary>
        private static BitmapFrame BuildHistogramImage(uint[] histogram)
        {
            uint maxValue = histogram.Max();

            var maxPowerToTen = Math.Log10(maxValue);

            // A bin count of 0 gives log10 = −infinity, which Math.Max clamps to 0, so that bar
            // has its top at 320 and zero height.
            var histPercentages =
                histogram.Select((uint voxelCount) => Math.Max(Math.Log10(voxelCount), 0.0)).Select(
                    (double maximumPercentage) => 320.0 - 320.0 * maximumPercentage / (maxPowerToTen + 1.0));

            var drawingVisual = new DrawingVisual();

            double horizontalPosition = 0.0;

            var drawingContext = drawingVisual.RenderOpen();
            foreach (var histPercentage in histPercentages)
            {
                // In WPF, y grows downward, so each bar runs from the bottom edge at 320 up to its
                // computed top.
                drawingContext.DrawRectangle(
                    Brushes.LightGray,
                    null,
                    new Rect(new Point(horizontalPosition, 320), new Point(horizontalPosition + 4, histPercentage)));
                horizontalPosition += 4;
            }
            drawingContext.Close();

            // At 4 pixels per bin, only the first 256 bins fall inside the 1024-pixel width.
            var renderTargetBitmap = new RenderTargetBitmap(1024, 320, 96, 96, PixelFormats.Pbgra32);
            renderTargetBitmap.Render(drawingVisual);

            var bitmapFrame = BitmapFrame.Create(renderTargetBitmap);
            // Freezing makes the bitmap usable on the UI thread although it was created on the
            // worker thread.
            bitmapFrame.Freeze();

            return bitmapFrame;
        }


        /// <summary>
        /// The factory's result is cast to a volume projection view model for the context menu, so
        /// a factory that returns another kind throws InvalidCastException here.
        /// </summary>
        private static IMediaFrameViewModel CreateViewModel(GrayScaleEditorModel model, IMediaFrameViewModelFactory factory, IMediaFrameModel frame)
        {
            var vm = factory.CreateViewModel(frame);
            model.CreatContextMenu((IMediaFrameViewModelVolProjection)vm);

            vm.AddInteractor(item => new InteractorZoom(new VelnoLin.Presentation.Model.Contracts.PrioritizedItems.PriorityInfo(PRIORITY_VALUE), item, null));

            return vm;
        }

        /// <summary>
        /// Scales relative bounds to absolute ones; with maximum 4096, (0.375, 0.625) becomes
        /// (1536, 2560).
        /// </summary>
        private static Tuple<double, double> GetRange(double lower, double upper, double maximum)
        {
            return new Tuple<double, double>(lower * maximum, upper * maximum);
        }

        /// <summary>
        /// The old bone shift is read before the adjustment is replaced, because the replacement
        /// keeps the window centre and width but swaps that value for 1600.
        /// </summary>
        private static double InitializeBoneShift(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IVolumeModel volume)
        {
            var boneShift = volume.EffectiveGrayscaleAdjustment.BoneShiftValue;

            volume.EffectiveGrayscaleAdjustment = new VelnoLin.Business.MediaManagement.Contracts.MediaBase.GrayscaleAdjustment(volume.EffectiveGrayscaleAdjustment.WindowCenter, volume.EffectiveGrayscaleAdjustment.WindowWidth, 1600);

            return boneShift;
        }

        private static Tuple<double, double> SetCutSection(VelnoLin.Business.MediaManagement.Contracts.MediaBase.GrayscaleAdjustment adjustment, double maximum)
        {
            // The adjustment holds a relative centre and width; centre 0.5 and width 0.25 give the
            // relative bounds (0.375, 0.625), which are then scaled by maximum.
            return GetRange(adjustment.WindowCenter - adjustment.WindowWidth * 0.5, adjustment.WindowCenter + adjustment.WindowWidth * 0.5, maximum);
        }

        private static void UpdateDicomWindow(VelnoLin.Business.MediaManagement.Contracts.MediaBase.IVolumeModel volume, double center, double width)
        {
            // Replaces the volume's adjustment, keeping its current bone reference value and
            // changing only the centre and width.
            volume.EffectiveGrayscaleAdjustment = new VelnoLin.Business.MediaManagement.Contracts.MediaBase.GrayscaleAdjustment(Convert.ToSingle(center), Convert.ToSingle(width), volume.EffectiveGrayscaleAdjustment.BoneReferenceValue);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Subscribes to frame selection changes and builds fresh enabled commands bound to this
        /// model; a null model leaves the commands untouched.
        /// </summary>
        private void AttachModel(GrayScaleEditorModel model)
        {
            if (model == null)
            {
                return;
            }

            // Removing the handler first keeps a single subscription if AttachModel runs more than
            // once for the same model.
            model.SelectedFramesChanged -= HandleSelectedFramesChanged;
            model.SelectedFramesChanged += HandleSelectedFramesChanged;

            Reset = new FenterixCommand((obj) =>
            {
                // The model's reset result is turned back into an absolute range, and ResetDone
                // lets listeners refresh from it.
                _range = SetCutSection(model.Reset(), _maximum);

                OnResetDone(EventArgs.Empty);
            }, (obj) => true);

            Cancel = new FenterixCommand((obj) =>
            {
                model.Cancel();

                DetachModel(model);
            }, (obj) => true);

            Apply = new FenterixCommand((obj) =>
            {
                // The 1600 added here matches the fixed value InitializeBoneShift writes into the
                // volume's adjustment.
                model.Apply(RelativeCenter, RelativeWidth, BoneValueShift + 1600.0);

                DetachModel(model);
            }, (obj) => true);


            // Set through the property so the model's interaction mode is switched on as well.
            ShowCutAreas = true;
        }

        /// <summary>
        /// Rebuilds only the slots named in changedFrames, keeps the other selected slots, and
        /// clears unselected ones. For example, with _selectedFrames = Left|Right and changedFrames
        /// = Right, Left keeps its view model, Middle becomes null and Right gets a new one.
        /// </summary>
        private void CreatePreviewImages(SelectedFrames changedFrames)
        {
            var model = Model;

            var imageViewModelPairs = new Dictionary<SelectedFrames, Tuple<IMediaFrameModel, IMediaFrameViewModel>>
                                      {
                                        { SelectedFrames.Left, new Tuple<IMediaFrameModel, IMediaFrameViewModel>(model?.MediaFrameModelLeft, PreviewImageLeft) },
                                        { SelectedFrames.Middle, new Tuple<IMediaFrameModel, IMediaFrameViewModel>(model?.MediaFrameModelMiddle, PreviewImageMiddle) },
                                        { SelectedFrames.Right, new Tuple<IMediaFrameModel, IMediaFrameViewModel>(model?.MediaFrameModelRight, PreviewImageRight) }
                                      };

            var imageViewModels = new Dictionary<SelectedFrames, IMediaFrameViewModel>();

            foreach (var imageViewModelPair in imageViewModelPairs)
            {
                // SelectedFrames is tested as bit flags; a slot counts as selected only if its bit
                // is set in _selectedFrames.
                if (model != null && (imageViewModelPair.Key & _selectedFrames) == imageViewModelPair.Key)
                {
                    if ((imageViewModelPair.Key & changedFrames) == imageViewModelPair.Key)
                    {
                        imageViewModels[imageViewModelPair.Key] = CreateViewModel(model, _mediaFrameViewModelFactory,
                            imageViewModelPair.Value.Item1);
                    }
                    else
                    {
                        imageViewModels[imageViewModelPair.Key] = imageViewModelPair.Value.Item2;
                    }
                }
                else
                {
                    imageViewModels[imageViewModelPair.Key] = null;
                }
            }
            PreviewImageLeft = imageViewModels[SelectedFrames.Left];
            PreviewImageMiddle = imageViewModels[SelectedFrames.Middle];
            PreviewImageRight = imageViewModels[SelectedFrames.Right];
        }

        /// <summary>
        /// The commands are disabled even when model is null, so a detached editor cannot apply,
        /// cancel or reset again.
        /// </summary>
        private void DetachModel(GrayScaleEditorModel model)
        {
            Apply = new FenterixCommand((obj) => { }, (obj) => false);
            Cancel = new FenterixCommand((obj) => { }, (obj) => false);
            Reset = new FenterixCommand((obj) => { }, (obj) => false);

            if (model == null)
            {
                return;
            }

            model.SelectedFramesChanged -= HandleSelectedFramesChanged;
        }

        private void HandleSelectedFramesChanged(object sender, SelectedFramesChangedEventArgs e)
        {
            if (e != null)
            {
                // Event arguments carry the frames that changed, which CreatePreviewImages treats
                // as the slots to rebuild.
                CreatePreviewImages(e.SelectedFrames);
            }
        }

        private void OnResetDone(EventArgs e)
        {
            ResetDone?.Invoke(this, e);
        }

        #endregion // Methods

        #region ViewModelBase

        protected override void ModelChanged(GrayScaleEditorModel oldModel, GrayScaleEditorModel newModel)
        {
            base.ModelChanged(oldModel, newModel);

            // Swaps the frame-selection subscription and the command set from the old model to the
            // new one.
            DetachModel(oldModel);
            AttachModel(newModel);
        }

        #endregion // ViewModelBase

        #region Public Class Methods

        /// <summary>
        /// Takes relative bounds, stores them as absolute values, and writes the derived relative
        /// centre and width to the volume at once. For example, (0.25, 0.75) on a 4096 range stores
        /// (1024, 3072) and writes centre 0.5 and width 0.5.
        /// </summary>
        public void ApplyRelativeValues(double lower, double upper)
        {
            _range = GetRange(lower, upper, _maximum);

            UpdateDicomWindow(_volume, RelativeCenter, RelativeWidth);
        }

        #endregion // Public Class Methods
    }
}

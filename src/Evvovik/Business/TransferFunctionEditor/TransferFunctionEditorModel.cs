/*
 * Runs one transfer function editing session at a time over a 3D volume and reports the outcome
 * through a processing token. The constructor loads the global configuration, seeds and stores two
 * default presets when the list is empty, and turns each preset into a transfer function model.
 * Execute saves the current workspace, disables the workflow, builds a fresh 3D media frame from
 * the input volume, registers the editor view and takes the first Dock2 view out of the layout.
 * Confirm or Cancel answers the token, then CleanReferences puts the layout back, clears all
 * session state and re-enables the workflow. Confirm and Cancel need a preceding Execute, since
 * they call through the token that cleanup sets to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.TransferFunctionEditor;
using Evvovik.Business.TransferFunctionEditor.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.TransferFunctionEditor.Resources.Properties;

namespace Evvovik.Business.TransferfunctionEditor
{
    /// <summary>
    /// The <see cref="TransferFunctionEditorModel"/> is the model for the transfer function editor
    /// </summary>
    public class TransferFunctionEditorModel : NotifyPropertyChangedBase, ITransferFunctionEditorModel
    {
        /// <summary>
        /// Invoked once per Execute, so every session edits a newly created frame rather than
        /// reusing the previous one.
        /// </summary>
        private readonly Func<IMediaFrameVol3DModel> _createMediaFrameFunction;
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// Input volume of the running session; set in Execute and cleared in CleanReferences.
        /// </summary>
        private IMediaFrameVol3DModel _volumeModel;

        /// <summary>
        /// Created lazily by TransferFunctionEditorView and set to null on cleanup, so the next
        /// session gets a new view.
        /// </summary>
        private LayoutableView _transferFunctionView;
        /// <summary>
        /// Workspace that was current when Execute ran; CleanReferences registers it again to
        /// restore the layout.
        /// </summary>
        private LayoutableView _currentView;
        /// <summary>
        /// Token of the running session; null before the first Execute and after every cleanup.
        /// </summary>
        private ProcessingToken<TransferFunctionEditorResult> _continuationFunction;
        /// <summary>
        /// First Dock2 view removed for the session, or null when Dock2 had none; cleanup registers
        /// it again.
        /// </summary>
        private LayoutableView _bottomDockView;

        /// <summary>
        /// Returns an instance of <see cref="TransferFunctionEditorModel"/>
        /// </summary>
        /// <param name="createMediaFrameFunction"></param>
        /// <param name="layoutManager"></param>
        /// <param name="workflowManager"></param>
        /// <param name="eventAggregator"></param>
        /// <param name="configuration"></param>
        public TransferFunctionEditorModel(Func<IMediaFrameVol3DModel> createMediaFrameFunction, ILayoutManager layoutManager, IWorkflowManager workflowManager, IFenterixEventAggregator eventAggregator, IFenterixCategorizedConfiguration configuration)
        {
            // Reads the stored global configuration for the editor presets.
            var config = configuration.LoadGlobalConfigurationFor<TransferFunctionEditorConfiguration>();

            // Only an empty preset list triggers the defaults, and those are stored, so later
            // constructions load them instead of recreating them.
            if (config.TransferFunctionEditorPresets.Count < 1)
                config = InitializeTransferFunctionConfiguration(configuration);

            _createMediaFrameFunction = createMediaFrameFunction;
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;

            // The handler runs on the UI thread, where the layout calls made by CleanReferences
            // happen.
            eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(PatientRegistrationChanged, FenterixThreadOption.UIThread, false);

            // One Id per instance; the module registers this model as a singleton instance.
            Id = Guid.NewGuid();

            // Uses the possibly replaced config, so a first run already has the two default
            // models.
            InitializeTransferFunctionModels(config);
        }

        /// <summary>
        /// Function for intializing default transfer function models
        /// </summary>
        /// <param name="cfg"></param>
        private void InitializeTransferFunctionModels(TransferFunctionEditorConfiguration cfg)
        {
            // Preset order is kept, so the first stored preset becomes the first model.
            var transferFunctionModels = new List<ITransferFunctionModel>();

            foreach (var item in cfg.TransferFunctionEditorPresets)
            {
                // Each control point contributes only its Value and Color; its Key is not passed
                // to the model, while the preset's Title and Id are.
                var transferFunctionModel = new TransferFunctionModel(item.Title, item.ControlPoints.Select(e => new ControlPointModel(e.Value, e.Color)))
                {
                    Id = item.Id,
                };

                transferFunctionModels.Add(transferFunctionModel);
            }
            // Replaces the whole collection; this is the only place the private setter is used.
            TransferFunctionModels = transferFunctionModels;
        }

        /// <summary>
        /// The event is fired when the patient registration has been changed.
        /// </summary>
        /// <param name="e"></param>
        private void PatientRegistrationChanged(FenterixValueChangedEventArgs<IPatientModel> e)
        {
            // Cleared before cleanup so the workspace saved by Execute is not registered again
            // after a patient change; the token is dropped without OnSuccess or OnCancellation.
            _currentView = null;

            CleanReferences();
        }

        /// <inheritdoc />
        public IMediaFrameVol3DModel MediaFramePerspective3D { get; private set; }

        /// <inheritdoc />
        public IEnumerable<ITransferFunctionModel> TransferFunctionModels { get; private set; }

        /// <inheritdoc />
        public ITransferFunctionModel SelectedTransferFunctionModel { get; set; }

        /// <inheritdoc />
        public Guid Id { get; private set; }

        /// <inheritdoc />
        public string Description => Resources.Description;

        /// <summary>
        /// Returns the view for the transfer function editor.
        /// </summary>
        private LayoutableView TransferFunctionEditorView
        {
            get
            {

                // First access after a cleanup creates a new view and registers its context help
                // once.
                if (_transferFunctionView == null)
                {
                    _transferFunctionView = _layoutManager.CreateLayoutableView<Evvovik.Presentation.TransferFunctionEditor.Contracts.ITransferFunctionEditorView, Evvovik.Presentation.TransferFunctionEditor.Contracts.ITransferFunctionEditorViewModel, ITransferFunctionEditorModel>(ContextCategory.TransferFunctionEditor, this);
                    _transferFunctionView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, "");
                }

                return _transferFunctionView;
            }
        }

        /// <inheritdoc />
        public bool CanExecute(IMediaFrameVol3DModel inputValue)
        {
            // Null input and input without a volume both give false.
            return inputValue?.Volume != null;
        }

        /// <inheritdoc />
        public void Execute(IMediaFrameVol3DModel volumeModel, ProcessingToken<TransferFunctionEditorResult> continuationFunction)
        {
            // Ends any previous session first: its dock view and workspace are restored and the
            // workflow re-enabled. DisableWorkflow must come after, or the EnableWorkflow inside
            // cleanup would undo it.
            CleanReferences();

            _workflowManager.DisableWorkflow();

            _continuationFunction = continuationFunction;

            // Captured before the editor view is registered, so cleanup can bring this workspace
            // back.
            _currentView = _layoutManager.CurrentWorkspace;
            _volumeModel = volumeModel;

            // The new frame shares the input's volume, bone value shift and transfer function but
            // gets mesh opacity 0; the input model itself is not changed here.
            MediaFramePerspective3D = _createMediaFrameFunction.Invoke();
            MediaFramePerspective3D.MediaRoot = _volumeModel.Volume;
            MediaFramePerspective3D.MeshOpacity = 0;
            MediaFramePerspective3D.BoneValueShift = _volumeModel.BoneValueShift;
            MediaFramePerspective3D.TransferFunction = _volumeModel.TransferFunction;

            // Selection starts at the volume's current transfer function, which need not be one of
            // TransferFunctionModels.
            SelectedTransferFunctionModel = _volumeModel.TransferFunction;

            // The property getter creates the view on first use after cleanup.
            _layoutManager.RegisterView(TransferFunctionEditorView);

            // Only the first Dock2 view is taken out; any further Dock2 views stay registered.
            _bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.Dock2).FirstOrDefault();

            if (_bottomDockView != null)
                _layoutManager.UnregisterView(_bottomDockView);
        }

        /// <summary>
        /// Confirms the transfer function editor.
        /// </summary>
        public void Confirm()
        {
            // Reads the frame's bone value shift, which may have been edited, and the selected
            // model; this must happen before CleanReferences sets both to null.
            _continuationFunction.OnSuccess(new TransferFunctionEditorResult(MediaFramePerspective3D.BoneValueShift, SelectedTransferFunctionModel));

            CleanReferences();
        }

        /// <summary>
        /// Cancels the transfer function editor.
        /// </summary>
        public void Cancel()
        {
            // Called before cleanup, which sets the token to null.
            _continuationFunction.OnCancellation();

            CleanReferences();
        }

        /// <summary>
        /// Cleans all member references.
        /// </summary>
        private void CleanReferences()
        {
            // Restores the dock view removed by Execute, at most once per session.
            if (_bottomDockView != null)
            {
                _layoutManager.RegisterView(_bottomDockView);
                _bottomDockView = null;
            }

            // Detaches the volume from the session frame before the frame reference is dropped.
            MediaFramePerspective3D?.InvokeOnInstanceIfNotNull(i =>
            {
                i.MediaRoot = null;
            });

            MediaFramePerspective3D = null;

            // Removes the editor view only if one was created in this session.
            _transferFunctionView?.InvokeOnInstanceIfNotNull(i =>
            {
                _layoutManager.TryUnregisterView(i);
            });
            _transferFunctionView = null;

            // Skipped when the patient change handler already cleared the saved workspace.
            _currentView?.InvokeOnInstanceIfNotNull(i =>
            {
                _layoutManager.RegisterView(_currentView);
            });
            _currentView = null;
            _volumeModel = null;
            _continuationFunction = null;
            // Resetting the selection means the next Execute always starts from the input volume's
            // transfer function.
            SelectedTransferFunctionModel = null;

            // Runs on every cleanup, including a patient change with no active session.
            _workflowManager.EnableWorkflow();
        }

        /// <summary>
        /// Function for initializes the transfer function configuration
        /// </summary>
        /// <param name="configuration"></param>
        private TransferFunctionEditorConfiguration InitializeTransferFunctionConfiguration(IFenterixCategorizedConfiguration configuration)
        {
            // Seventeen control points in ascending Value order, from 0.388 to 1.0, each with a
            // new Guid key.
            var colorDefaultTransferFunction = new TransferFunctionEditorPreset()
            {

                Id = Guid.NewGuid(),
                Title = Resources.ColorPresetTitle,
                ControlPoints = new List<PresetControlPoint>()
                {

                    new PresetControlPoint()
                    {
                        Value = 0.388,
                        Color = System.Windows.Media.Color.FromArgb(0x28, 0x1F, 0x19, 0x12),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.431,
                        Color = System.Windows.Media.Color.FromArgb(0x34, 0x4E, 0x40, 0x2F),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.456,
                        Color = System.Windows.Media.Color.FromArgb(0x3A, 0xBD, 0x61, 0x56),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.463,
                        Color = System.Windows.Media.Color.FromArgb(0x3D, 0xE6, 0x7F, 0x6E),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.474,
                        Color = System.Windows.Media.Color.FromArgb(0x40, 0xAC, 0x7F, 0x5D),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.518,
                        Color = System.Windows.Media.Color.FromArgb(0x4E, 0xD8, 0xB3, 0x83),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.537,
                        Color = System.Windows.Media.Color.FromArgb(0x53, 0xDE, 0xB8, 0x87),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.565,
                        Color = System.Windows.Media.Color.FromArgb(0x5B, 0xCE, 0xAB, 0x7D),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.608,
                        Color = System.Windows.Media.Color.FromArgb(0x68, 0x8B, 0x73, 0x54),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.621,
                        Color = System.Windows.Media.Color.FromArgb(0x6D, 0x68, 0x61, 0x61),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.686,
                        Color = System.Windows.Media.Color.FromArgb(0x7F, 0x9D, 0x9D, 0x9D),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.780,
                        Color = System.Windows.Media.Color.FromArgb(0x9B, 0XF0, 0xF0, 0xF0),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.804,
                        Color = System.Windows.Media.Color.FromArgb(0xA2, 0xFA, 0xFA, 0xFA),
                        Key = Guid.NewGuid()
                    },


                    new PresetControlPoint()
                    {
                        Value = 0.847,
                        Color = System.Windows.Media.Color.FromArgb(0xAE, 0xFE, 0xFE, 0XFE),
                        Key = Guid.NewGuid()
                    },






                    new PresetControlPoint()
                    {
                        Value = 0.886,
                        Color = System.Windows.Media.Color.FromArgb(0xBA, 0xED, 0XED, 0XED),
                        Key = Guid.NewGuid()
                    },




                    new PresetControlPoint()
                    {
                        Value = 0.922,
                        Color = System.Windows.Media.Color.FromArgb(0xC4, 0xD2, 0XD2, 0XD2),
                        Key = Guid.NewGuid()
                    },








                    new PresetControlPoint()
                    {
                        Value = 1.0,
                        Color = System.Windows.Media.Color.FromArgb(0xDA, 0x86, 0X86, 0X86),
                        Key = Guid.NewGuid()
                    },
                }
            };

            // Seven points, repeating the color preset's first point and its last six with the
            // same values and colors.
            var greyTransferFunctionColor = new TransferFunctionEditorPreset()
            {

                Id = Guid.NewGuid(),
                Title = Resources.GreyscalePresetTitle,
                ControlPoints = new List<PresetControlPoint>()
                {

                    new PresetControlPoint()
                    {
                        Value = 0.388,
                        Color = System.Windows.Media.Color.FromArgb(0x28, 0x1F, 0x19, 0x12),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.780,
                        Color = System.Windows.Media.Color.FromArgb(0x9B, 0XF0, 0xF0, 0xF0),
                        Key = Guid.NewGuid()
                    },
                    new PresetControlPoint()
                    {
                        Value = 0.804,
                        Color = System.Windows.Media.Color.FromArgb(0xA2, 0xFA, 0xFA, 0xFA),
                        Key = Guid.NewGuid()
                    },

                    new PresetControlPoint()
                    {
                        Value = 0.847,
                        Color = System.Windows.Media.Color.FromArgb(0xAE, 0xFE, 0xFE, 0XFE),
                        Key = Guid.NewGuid()
                    },

                    new PresetControlPoint()
                    {
                        Value = 0.886,
                        Color = System.Windows.Media.Color.FromArgb(0xBA, 0xED, 0XED, 0XED),
                        Key = Guid.NewGuid()
                    },


                    new PresetControlPoint()
                    {
                        Value = 0.922,
                        Color = System.Windows.Media.Color.FromArgb(0xC4, 0xD2, 0XD2, 0XD2),
                        Key = Guid.NewGuid()
                    },

                    new PresetControlPoint()
                    {
                        Value = 1.0,
                        Color = System.Windows.Media.Color.FromArgb(0xDA, 0x86, 0X86, 0X86),
                        Key = Guid.NewGuid()
                    },
                }
            };

            // The color preset is listed first, so it becomes the first model in
            // TransferFunctionModels.
            var cfg = new TransferFunctionEditorConfiguration()
            {
                TransferFunctionEditorPresets = new List<TransferFunctionEditorPreset>()
                {
                    colorDefaultTransferFunction,
                    greyTransferFunctionColor
                }
            };
            // Stored so that the next construction finds a non-empty preset list and skips this
            // method.
            configuration.StoreGlobalConfigurationFor(cfg);

            return cfg;
        }
    }
}

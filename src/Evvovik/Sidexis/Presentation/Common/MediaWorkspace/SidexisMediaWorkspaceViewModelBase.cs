/*
 * Base view model for a media workspace that wraps a TModel and adds per-frame context menus and
 * commands for the current frame. The constructor registers callbacks with the frame view model
 * factory, so each frame it creates afterwards gets retake, print, brightness/contrast and reset
 * items, plus editor items for volume projection or 3D frames. Zoom, pan and scroll commands act
 * only on the model's current media frame and pass the work to the model. Retake takes an FMX path
 * when derived classes enable it through two virtual hooks, and otherwise a standard path that
 * creates and processes a new order. ModelChanged rewires a property listener so changes to
 * Interaction reach bound views.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.Interaction.Extensions;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.Commands;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Presentation.Model.MediaFrame.Base;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Tools.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Common.Resources.Properties;
using ResourcesErrors = Evvovik.Sidexis.Common.Resources.Properties.Errors;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
  /// <summary>
  /// Derived classes supply the concrete TModel and may override the FMX hooks IsFrameInFmxMode and
  /// CanFramePerformFmxRetake, which both return false here.
  /// </summary>
  public abstract class SidexisMediaWorkspaceViewModelBase<TModel> : ViewModelBase<TModel>
    where TModel : class, ISidexisMediaWorkspaceModel
  {
    #region Constants

    /// <summary>
    /// Case-sensitive substring searched for in a media descriptor's logical name; any match blocks
    /// a standard retake.
    /// </summary>
    private const string MEDIA_DESCRIPTOR_LOGICAL_NAME_PART_PROJECTION = "Projection";
    /// <summary>
    /// Base of the zoom curve, 0.975, which ZoomCurrentMediaFrame raises to the power of twice the
    /// incoming delta.
    /// </summary>
    private const double ZOOM_IN_STEP = 975 / 1000d;
    /// <summary>
    /// Reciprocal of ZOOM_IN_STEP, about 1.0256; raised to the negated exponent it gives the same
    /// value as ZOOM_IN_STEP raised to that exponent.
    /// </summary>
    private const double ZOOM_OUT_STEP = 1.0 / ZOOM_IN_STEP;

    #endregion

    #region Members

    /// <summary>
    /// Injected dependencies; the protected properties and all private workflows read their
    /// services from here.
    /// </summary>
    private readonly SidexisMediaWorkspaceViewModelBaseDIArgs _args;

    #endregion

    #region Properties

    protected ILogger Logger
    {
      get { return _args.Logger; }
    }

    protected IMediaFrameViewModelFactory MediaFrameViewModelFactory
    {
      get { return _args.ViewModelFactory; }
    }

    protected IPrintWorkflow PrintWorkflow
    {
      get { return _args.PrintWorkflow; }
    }

    #region IInteractionHost

    /// <summary>
    /// ModelChanged raises this property again each time the model's Interaction changes.
    /// </summary>
    public IInteraction Interaction
    {
      get { return Model.GetValueOrDefault<TModel, IInteraction>(model => model.Interaction); }
    }

    /// <summary>
    /// Recomputed on every read from the current Interaction; ModelChanged raises its change
    /// notification together with Interaction's.
    /// </summary>
    public virtual Cursor InteractionCursor
    {
      get { return Interaction.ToCursor(false); }
    }

    #endregion

    #region IZoomableFrameHost

    public IFenterixUICommand<double> CurrentFrameZoomCommand { get; }

    #endregion IZoomableFrameHost

    #region IPanableFrameHost

    public IFenterixUICommand<Vector> CurrentFramePanCommand { get; }

    #endregion IPanableFrameHost

    #region IScrollableFrameHost

    public IFenterixUICommand<double> CurrentFrameScrollCommand { get; }

    #endregion IScrollableFrameHost

    #endregion Properties

    protected SidexisMediaWorkspaceViewModelBase(SidexisMediaWorkspaceViewModelBaseDIArgs args)
    {
      // Must come first, because MediaFrameViewModelFactory and every callback below read from
      // _args. Each callback runs for frames created later and appends one item to that frame's
      // context menu. The brightness/contrast item toggles the interaction on the workspace model,
      // not on the frame, and is enabled only if the model can toggle it and that frame's model
      // can handle it.
      _args = args;

      // Register context menu item retake if retakable:
      MediaFrameViewModelFactory.RegisterOnCreated(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.Viewset_Tooltip_Button_Retake_Enabled, Resources.Viewset_Tooltip_Button_Retake_Enabled,
                                  () => Retake(frame),
                                  () => CanRetake(frame),
                                  Resources.Viewset_Tooltip_Button_Retake_Enabled,
                                  "Fenterix;component/VelnoLin.Resources/Icons/IconRetake.png")));

      // Register context menu item print if printable:
      MediaFrameViewModelFactory.RegisterOnCreated(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(BasicResources.PrintFrameCommand, BasicResources.PrintFrameCommand,
                                  () => Print(frame),
                                  () => CanPrint(frame),
                                  BasicResources.PrintFrameCommandToolTip,
                                  "Fenterix;component/VelnoLin.Resources/Icons/IconPrinter.png")));

      // Register context menu item frame adjustment:
      MediaFrameViewModelFactory.RegisterOnCreated(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(BasicResources.FrameAdjustModeCommand, BasicResources.FrameAdjustModeCommand,
                                  () => Model.Toggle<BrightnessContrastAdjustmentInteraction>(),
                                  () => Model.CanToggle<BrightnessContrastAdjustmentInteraction>() && frame.Model.CanHandleInteraction(new BrightnessContrastAdjustmentInteraction()),
                                  BasicResources.FrameAdjustModeCommandTooltip,
                                  "Fenterix;component/VelnoLin.Resources/Icons/IconContrast.png",
                                  isChecked: () => Model.IsSetTo<BrightnessContrastAdjustmentInteraction>())));

      // Register context menu item reset frame adjustment:
      MediaFrameViewModelFactory.RegisterOnCreated(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(BasicResources.FrameResetAdjustmentCommand, BasicResources.FrameResetAdjustmentCommand,
                                  () => ResetBrightnessAndContrastAdjustment(frame),
                                  () => CanResetBrightnessAndContrastAdjustment(frame),
                                  BasicResources.FrameResetAdjustmentCommandTooltip,
                                  "Fenterix;component/VelnoLin.Resources/Icons/IconContrast_Reset.png")));

      // Register context menu item 3d-adjust if applicable:
      MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameViewModelVolProjection>(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.ContextMenu_3DAdjust, Resources.ContextMenu_3DAdjust,
                                  () => OpenPanoramaCurveEditor(frame),
                                  () => CanOpenPanoramaCurveEditor(frame),
                                  Resources.ContextMenu_3DAdjust,
                                  "Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconPanoramaCurve.png")));

      // Register context menu item transfer function editor if applicable:
      MediaFrameViewModelFactory.RegisterOnCreated<IMediaFrameVol3DViewModel>(
        frame => frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.ContextMenu_TransferFunctionEditor, Resources.ContextMenu_TransferFunctionEditor,
                                  () => ShowTransferFunctionEditor(frame),
                                  () => CanShowTransferFunctionEditor(frame),
                                  Resources.ToolTip_TransferFunctionEditor,
                                  "Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconTransferCurve.png")));

      #region IZoomFrameHost

      // Enabled only while a current media frame exists; ZoomCurrentMediaFrame still checks for a
      // null frame in case the state changes between the check and the call.
      CurrentFrameZoomCommand = new FenterixUICommand<double>(ZoomCurrentMediaFrame, CanZoomCurrentFrame);

      #endregion IZoomFrameHost

      #region IPanableFrameHost

      // The pan vector goes straight to the model; the command is enabled only while a current
      // frame exists.
      CurrentFramePanCommand = new FenterixUICommand<Vector>(delta => Model.PanCurrentMediaFrame(delta), delta => Model?.CurrentMediaFrame != null);

      #endregion IPanableFrameHost

      #region IScrollableFrameHost

      // Scrolling is offered only for slice projection frames; any other frame type, or no current
      // frame, leaves the command disabled.
      CurrentFrameScrollCommand = new FenterixUICommand<double>(d => Model.ScrollCurrentMediaFrame(d), d => Model?.CurrentMediaFrame is IMediaFrameVolSliceProjection);

      #endregion IScrollableFrameHost
    }

    #region Methods

    /// <summary>
    /// Printing needs a media root on the frame's model; Print then hands the whole frame model to
    /// the print workflow.
    /// </summary>
    private static bool CanPrint(IMediaFrameViewModel frame)
    {
      return frame.Model.MediaRoot != null;
    }

    private static bool CanResetBrightnessAndContrastAdjustment(IMediaFrameViewModel frame)
    {
      // True when either brightness or contrast is off its default by more than AlmostEqual's
      // tolerance; with both at their defaults the reset item is disabled.
      return !frame.Brightness.AlmostEqual(frame.BrightnessRange.DefaultValue) || !frame.Contrast.AlmostEqual(frame.ContrastRange.DefaultValue);
    }

    /// <summary>
    /// Dereferences MediaRoot without a null check; CanRetake tests it first.
    /// </summary>
    private static bool CanRetakeStandard(IMediaFrameViewModel frame)
    {
      var media = frame.Model.MediaRoot;

      // Retake for certain media is not permitted at the moment, these include:
      //   - PAS Projection
      //   - Pano Label
      //   - BitesWick
      //   - Scratchbox
      switch (media.MediaDescriptor.Classification)
      {
        case MediaClassification.PhotoStimulableStorage:
        case MediaClassification.Scratchbox:
        case MediaClassification.Label:
        case MediaClassification.BitesWick:
          // The listed classifications are excluded whatever their logical name is.
          return false;
      }

      // Pano projections should normally not be retakable,
      // but in old applications there was no such differentiation (not a PralexisMediaModel).
      // So we also need to check the logical name property.
      return !media.MediaDescriptor.LogicalName.Contains(MEDIA_DESCRIPTOR_LOGICAL_NAME_PART_PROJECTION);
    }

    private static void ResetBrightnessAndContrastAdjustment(IMediaFrameViewModel frame)
    {
      frame.Brightness = frame.BrightnessRange.DefaultValue;
      frame.Contrast = frame.ContrastRange.DefaultValue;
    }

    private bool CanOpenPanoramaCurveEditor(IMediaFrameViewModel frame)
    {
      // The capability may be null, and both the view model and its model must be volume
      // projection types before the cast below.
      if (_args.PanoramaRegionEditorCapability == null || !(frame is IMediaFrameViewModelVolProjection) || !(frame.Model is IMediaFrameVolProjection))
      {
        return false;
      }

      var projection = (IMediaFrameVolProjection)frame.Model;

      // The capability decides based on the projection's volume, the same object
      // OpenPanoramaCurveEditor updates on success.
      return _args.PanoramaRegionEditorCapability.CanExecute(projection.Volume);
    }

    private bool CanRetake(IMediaFrameViewModel frame)
    {
      // && binds tighter than ||, so this reads: media root present and (FMX retake possible, or
      // standard retake allowed while the frame is not in FMX mode). With both base hooks
      // returning false, it reduces to CanRetakeStandard.
      return frame?.Model?.MediaRoot != null && (
          CanRetakeFmx(frame)
          || CanRetakeStandard(frame) && !IsFrameInFmxMode(frame, TryGetOrderModelByFrame(frame))
        );
    }

    private bool CanRetakeFmx(IMediaFrameViewModel mediaFrameViewModel)
    {
      // The order found through the media tree may be null; the derived hook decides what that
      // means.
      return CanFramePerformFmxRetake(mediaFrameViewModel, TryGetOrderModelByFrame(mediaFrameViewModel));
    }

    private bool CanShowTransferFunctionEditor(IMediaFrameViewModel frame)
    {
      // Same checks as CanOpenPanoramaCurveEditor, but the capability receives the 3D frame model
      // itself instead of a volume.
      if (_args.TransferFunctionEditorCapability == null || !(frame is IMediaFrameVol3DViewModel) || !(frame.Model is IMediaFrameVol3DModel))
      {
        return false;
      }

      var projection = (IMediaFrameVol3DModel)frame.Model;

      return _args.TransferFunctionEditorCapability.CanExecute(projection);
    }

    /// <summary>
    /// deltaZoom is ignored; only whether a current frame exists matters.
    /// </summary>
    private bool CanZoomCurrentFrame(double deltaZoom)
    {
      return Model?.CurrentMediaFrame != null;
    }

    private void OpenPanoramaCurveEditor(IMediaFrameViewModel frame)
    {
      if (!(frame.Model is IMediaFrameVolProjection projection))
      {
        return;
      }

      // The local holds the volume reference taken now, so the success callback updates this
      // volume even if the frame's model is replaced meanwhile.
      var volume = projection.Volume;

      // The capability is used without a null check and depends on CanOpenPanoramaCurveEditor
      // having returned true.
      _args.PanoramaRegionEditorCapability.Execute(projection.Volume, new ProcessingToken<PanoramaRegionEditorResult>
      {
        OnSuccess = result =>
        {
          volume.PanoramaCurve = result.PanRegion;
          volume.PatientPoseRelativeToDevice = result.PatientPose;
          // Update runs after both assignments, so it sees the new curve and pose together;
          // cancellation and errors leave the volume untouched.
          volume.Update();
        },
        OnCancellation = () => { },
        OnError = exception => { }
      });
    }

    private void Print(IMediaFrameViewModel frame)
    {
      _args.PrintWorkflow.Start(frame.Model);
    }

    /// <summary>
    /// Repeats the CanRetake decision to choose a path, with FMX taking precedence. Any exception
    /// from either path, including those RetakeFmx throws when the order, scan or view box is
    /// missing, is logged as a warning and shown as a retake-failed message instead of propagating.
    /// </summary>
    private void Retake(IMediaFrameViewModel frame)
    {
      try
      {
        if (CanRetakeFmx(frame))
        {
          RetakeFmx(frame);
        }
        else if (CanRetakeStandard(frame) && !IsFrameInFmxMode(frame, TryGetOrderModelByFrame(frame)))
        {
          RetakeStandard(frame);
        }
      }
      catch (Exception e)
      {
        _args.Logger.Warn(nameof(Retake) + " failed", e);
        var message = new ConfirmMessage(Resources.Viewset_Message_Retake_Failed);
        _args.ConfirmMessageController.Show(message);
      }
    }

    private void RetakeFmx(IMediaFrameViewModel frame)
    {
      // The order must expose its key through IAccessOrderModelKey; a null order, or one without
      // that interface, throws here and Retake reports it.
      var orderModelKey = TryGetOrderModelByFrame(frame) as IAccessOrderModelKey;
      if (orderModelKey == null)
      {
        throw new Exception($"No accessible {nameof(IOrderModel)} found!");
      }

      // The order key identifies the viewset scan media whose metadata holds the view boxes.
      var mediaScanModel = _args.MediaManager.TryGetMediaByOrderId(orderModelKey.Key);
      if (mediaScanModel == null)
      {
        throw new Exception($"No viewset scan found!");
      }

      var viewsetDto = _args.ViewsetRepository.LoadMetadata(mediaScanModel);
      // Null metadata or zero matches give null and the exception below; more than one match makes
      // SingleOrDefault throw. Both cases end in Retake's handler.
      var viewBoxDto = viewsetDto?.ViewBoxes.SingleOrDefault(viewBox => viewBox.AssociatedImageGuid == frame.Model.MediaRoot.Guid);
      // The order position of the matched view box tells the order processor where in the existing
      // viewset to resume.
      if (viewBoxDto == null)
      {
        throw new Exception($"No matching {nameof(viewBoxDto)} found!");
      }

      // Do this synchronously 'cause we may end up in an endless screen change otherwise.
      _args.OrderProcessor.ResumeViewsetSafe(mediaScanModel, viewBoxDto.OrderPosition, taskAwareExecution: true);
    }

    private void RetakeStandard(IMediaFrameViewModel frame)
    {
      // The new order is for the current patient and reuses the frame media's descriptor; it is
      // saved before processing starts.
      var orderModel = _args.OrderManager.CreateOrderModel(_args.PatientManager.CurrentPatientModel, frame.Model.MediaRoot.MediaDescriptor);
      _args.OrderManager.SaveOrder(orderModel);

      // We do this synchronized to avoid possible problems in the OrderViewController.
      // If some future release has performance problems, this might be considered, otherwise, keep it synchronized!
      _args.OrderProcessor.ProcessOrderSafe(orderModel, taskAwareExecution: true);
    }

    private void ShowTransferFunctionEditor(IMediaFrameViewModel frame)
    {
      if (!(frame.Model is IMediaFrameVol3DModel projection))
      {
        return;
      }

      // Depends on CanShowTransferFunctionEditor having checked the capability; on success both
      // the bone value shift and the transfer function are written back to the frame model, while
      // cancellation and errors change nothing.
      _args.TransferFunctionEditorCapability.Execute(projection, new ProcessingToken<TransferFunctionEditorResult>
      {
        OnSuccess = result => projection.InvokeOnInstanceIfNotNull(mediaFrameModel =>
        {
          mediaFrameModel.BoneValueShift = result.BoneValueShift;
          mediaFrameModel.TransferFunction = result.TransferFunction;
        }),
        OnCancellation = () => { },
        OnError = exception => { }
      });
    }

    /// <summary>
    /// Turns a signed input delta into a zoom change for the current frame.
    /// </summary>
    private void ZoomCurrentMediaFrame(double delta)
    {
      var model = Model;
      var frame = model?.CurrentMediaFrame;
      if (frame == null)
      {
        // This should never happen in this method unless one fails to get multi-threading right. Anyways, we
        // catch this problem here once and for all to prevent problems in all inheriting classes.
        _args.Logger.Error($"{nameof(ZoomCurrentMediaFrame)} called while {nameof(model)} or current media frame was null, caller did not check if zoom can be performed or one has multi-threading issues!");
        return;
      }

      var effectiveDelta = 2.0 * delta; // Normalize delta a bit, so exponential function looks better and operates more like linear function around small delta
      // Both branches evaluate to Zoom·(1 − 0.975^e) with e = 2·delta, because ZOOM_OUT_STEP^(−e)
      // equals ZOOM_IN_STEP^e; the result has the sign of delta, and zero gives zero. At Zoom 2,
      // delta 1 gives 0.975² = 0.950625 and a change of 0.09875; delta −1 gives 0.975⁻² ≈ 1.05194
      // and a change of about −0.10388.
      var deltaZoom = effectiveDelta < 0 ? frame.Zoom - frame.Zoom * Math.Pow(ZOOM_IN_STEP, effectiveDelta) :
        effectiveDelta > 0 ? frame.Zoom - frame.Zoom * Math.Pow(ZOOM_OUT_STEP, -effectiveDelta) : 0;

      // Passes the computed difference; since it scales with frame.Zoom, equal deltas give
      // proportionally equal steps at any zoom level.
      model.ZoomCurrentMediaFrame(deltaZoom);
    }
    #endregion

    #region AnnotationCommands

    protected bool CanExecuteRemoveMeasurement(FenterixContextUICommandArg<SidexisMediaWorkspaceViewModelBase<TModel>> arguments)
    {
      var annotations = Model?.CurrentMediaFrame?.Annotations;
      // True only when the current frame has at least one selected anchored annotation; a missing
      // model, frame or annotation list gives false through the == true comparison.
      return annotations?.OfType<IAnchoredAnnotationModel>().Any(item => item.IsSelected) == true;
    }

    /// <summary>
    /// Adds a move-media item to one given frame; both the action and its availability use the
    /// frame's media root at the moment they are invoked.
    /// </summary>
    protected void CreateMoveMediaContextMenu(IMoveMediaWorkflow workflow, IMediaFrameViewModel frame)
    {
      frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.MoveMediaContextMenu, Resources.MoveMediaContextMenu,
        () => workflow.MoveMedia(frame.Model.MediaRoot),
        () => workflow.CanMoveMedia(frame.Model.MediaRoot),
        Resources.MoveMediaContextMenuTooltip,
        "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconMoveMedia.png",
        null,
        null,
        Resources.MoveMediaDisabledContextMenuTooltip));
    }

    protected void ExecuteRemoveMeasurement(FenterixContextUICommandArg<SidexisMediaWorkspaceViewModelBase<TModel>> arguments)
    {
      var frame = Model?.CurrentMediaFrame;
      // First throws when nothing is selected, so this depends on CanExecuteRemoveMeasurement;
      // only the first selected anchored annotation is removed, even if several are selected.
      var annotation = frame?.Annotations.OfType<IAnchoredAnnotationModel>().First(item => item.IsSelected);
      if (annotation != null)
      {
        frame.RemoveAnnotation(annotation);
      }
    }

    #endregion

    /// <summary>
    /// Hook returning false here; viewsetScanOrder may be null when TryGetOrderModelByFrame finds
    /// no order.
    /// </summary>
    protected virtual bool IsFrameInFmxMode(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
    {
      return false;
    }

    /// <summary>
    /// Hook returning false here, which disables the FMX retake path; viewsetScanOrder may be null.
    /// </summary>
    protected virtual bool CanFramePerformFmxRetake(IMediaFrameViewModel frameViewModel, IOrderModel viewsetScanOrder)
    {
      return false;
    }

    /// <summary>
    /// Detaching the old model first stops a replaced model from raising notifications here. For
    /// the new model, each change of Interaction re-raises both Interaction and InteractionCursor,
    /// because the cursor is computed from it.
    /// </summary>
    protected override void ModelChanged(TModel oldModel, TModel newModel)
    {
      base.ModelChanged(oldModel, newModel);

      if (oldModel != null)
      {
        _args.NpcListener.Detach(oldModel);
      }

      if (newModel != null)
      {
        _args.NpcListener.Attach(newModel, model => model.Interaction, () => { RaisePropertyChanged(() => Interaction); RaisePropertyChanged(() => InteractionCursor); });
      }
    }

    /// <summary>
    /// Returns null for non-raster media, or when the tree lookup gives nothing or a null Parent;
    /// otherwise the parent Guid is resolved through the order manager.
    /// </summary>
    protected IOrderModel TryGetOrderModelByFrame(IMediaFrameViewModel mediaFrameViewModel)
    {
      var mediaRootModel = mediaFrameViewModel.Model.MediaRoot as IRasterImageModel;
      // This first lookup only establishes that a parent exists; the lookup is repeated below to
      // get the value used.
      var imageOrSeriesModelGuid = mediaRootModel?.TryGetOrderFromTree()?.Parent;

      if (imageOrSeriesModelGuid == null)
      {
        return null;
      }

      var mediaOrderModel = mediaRootModel.TryGetOrderFromTree();
      var orderModelGuid = mediaOrderModel?.Parent;

      return orderModelGuid != null ? _args.OrderManager.GetOrderModel(orderModelGuid.Value) : null;
    }
  }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Tasks;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
  /// <summary>
  /// A projection display frame ViewModel represents a MediaFrame sampled in image space using a
  /// volumetric projection. Note that in this case the masks represent a 3D volume (z-stack images) while
  /// the display media frame represent the projected image through the volume:
  /// </summary>
  public class MediaFrameViewModelVolProjection : MediaFrameViewModelBase, IMediaFrameViewModelVolProjection, IAnnotationAdapterFactoryCreator
  {
    private readonly Func<IVolumeModelAdapter> _volumeModelAdapterFactory;
    private Task<IVolumeModelAdapter> _volume;
    private readonly Func<AnnotationAdapterDIArgs> _annotationAdapterDIArgsFactory;

    /// <param name="diArgs"></param>
    public MediaFrameViewModelVolProjection(MediaFrameViewModelBaseDIArgs diArgs) : base(diArgs)
    {
      _volumeModelAdapterFactory = diArgs.VolumeModelAdapterFactory;
      _annotationAdapterDIArgsFactory = diArgs.AnnotationAdapterDIArgs;
    }

    /// <summary>
    /// Gets the AnnotationAdapterDIArgsFactory
    /// </summary>
    public Func<AnnotationAdapterDIArgs> AnnotationAdapterDIArgsFactory => _annotationAdapterDIArgsFactory;

    /// <summary>
    /// Gets the task that loads the volume data from the server or null if the volume is not initialized and there is no task.
    /// </summary>
    public Task<IVolumeModelAdapter> VolumeLoader
    {
      get => _volume;
      protected set
      {
        // Reassigning the same task raises no change notification.
        if (ReferenceEquals(_volume, value))
          return;

        _volume = value;
        RaisePropertyChanged(nameof(VolumeLoader));
      }
    }

    /// <summary>
    /// Gets the Model
    /// </summary>
    public new IMediaFrameVolProjection Model
    {
      get => base.Model as IMediaFrameVolProjection;
      set
      {
        base.Model = value;
      }
    }

    /// <summary>
    /// executed when the model changed
    /// forwards to the base implementation
    /// and inits the change detection for the volume
    /// </summary>
    /// <param name="oldMediaFrameModel">Previous assigned model could be null if there was no model assigned before</param>
    protected override void OnModelChanged(IMediaFrameModel oldMediaFrameModel)
    {
      base.OnModelChanged(oldMediaFrameModel);
      // Runs after the base so the new Model is already in place when the volume is read.
      InitVolumeAdapter();
    }

    /// <summary>
    /// iniittes the listener for changing volume instances
    /// and forwards to the base
    /// </summary>
    /// <param name="listener"></param>
    protected override void OnModelChangedAttachListener(INotifyPropertyChangedTalkThroughListenerAttachOnly listener)
    {
      base.OnModelChangedAttachListener(listener);

      // Watching Model.Volume reloads the adapter whenever the model swaps its volume instance.
      if (Model != null)
        listener.Attach<IMediaFrameVolProjection, IVolumeModel>(Model, i => i.Volume, InitVolumeAdapter);
    }

    /// <summary>
    /// handles the model closing to dispose the volume etc
    /// </summary>
    protected override void OnModelClosing(object sender, EventArgs eventArgs)
    {
      // Only a finished loader is disposed here; a load still in flight keeps its task and
      // adapter.
      if (VolumeLoader != null)
      {
        if (VolumeLoader.IsCompleted)
        {
          // Result is read only after a successful run, because reading it on a faulted or
          // canceled task would throw.
          if (VolumeLoader.Status == TaskStatus.RanToCompletion)
            ((IDisposable)VolumeLoader.Result).Dispose();

          VolumeLoader.Dispose();
          VolumeLoader = null;
        }
      }

      base.OnModelClosing(sender, eventArgs);
    }

    /// <summary>
    /// Initializes the volumeadapter
    /// </summary>
    private void InitVolumeAdapter()
    {
      var vol = Model?.Volume;

      if (vol == null)
      {
        if (VolumeLoader != null && VolumeLoader.Status == TaskStatus.RanToCompletion)
          ((IDisposable)VolumeLoader.Result).Dispose();
        VolumeLoader = null;
        return;
      }

      var loader = VolumeLoader;
      // Result is read only after the previous load has completed successfully, so this never
      // blocks or throws.
      var currentAdapter = loader != null && loader.Status == TaskStatus.RanToCompletion ? loader.Result : null;
      // The existing adapter is reused only when it already wraps this exact volume instance;
      // otherwise a fresh one comes from the factory.
      var volumeAdapter = currentAdapter != null && ReferenceEquals(currentAdapter.Data, vol) ? currentAdapter : _volumeModelAdapterFactory();

      // The exposed task completes with the adapter itself rather than the initialization task, so
      // consumers get a ready adapter or the failure.
      var taskCompletionSource = new TaskCompletionSource<IVolumeModelAdapter>();

      var task = volumeAdapter.InitializeAsync(vol);
      // The replaced adapter is released after the new one holds its volume, so a volume with the
      // same Guid stays loaded.
      if (currentAdapter != null && !ReferenceEquals(currentAdapter, volumeAdapter))
        ((IDisposable)currentAdapter).Dispose();
      task.ContinueWith(t =>
      {
        taskCompletionSource.SetResult(volumeAdapter);
      }, TaskContinuationOptions.OnlyOnRanToCompletion);

      // A canceled load marks the frame faulted with no exception and cancels the exposed task as
      // well.
      task.ContinueWith(t =>
      {
        Logger.Error("Loading volume canceled.");
        State = FaultState.Faulted(null);
        taskCompletionSource.TrySetCanceled();
      }, TaskContinuationOptions.OnlyOnCanceled);

      // Faults are reported through State so the frame can show the failed load, then passed on to
      // anyone awaiting VolumeLoader.
      task.ContinueWith(t =>
      {
        Logger.Error("Loading volume failed: ", t.Exception);
        State = FaultState.Faulted(t.Exception);
        if (t.Exception != null)
          taskCompletionSource.TrySetException(t.Exception);
      }, TaskContinuationOptions.OnlyOnFaulted);

      // The property is replaced before loading finishes, so listeners see a new pending task on
      // every volume change.
      VolumeLoader = taskCompletionSource.Task;
    }
  }
}

/*
 * Wraps a volume model for 3D display and counts adapters per volume Guid in a static table shared
 * by all instances. InitializeAsync records the model and the reference, then ConvertVolume reuses
 * a VolumeScan already cached in TextureManager or builds one, loads its voxels and caches it once
 * the load succeeds. The returned task completes with the adapter itself, or is canceled or
 * faulted along with the load. Dispose, or re-initializing with a different Guid, releases the
 * reference, and the last release removes the volume from TextureManager.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using VelnoLin.Presentation.Scenes3D.DataTypes;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions;
using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Visualization.DX;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
  public class VolumeModelAdapter : IVolumeModelAdapter, IDataAdapter<IVolumeModel>, IDisposable, IDataAdapterInternal<VolumeScan>
  {
    private readonly ILoggerService _loggerService;
    private readonly ILogger _logger;
    private bool _isDisposed;
    private IVolumeModel _data;
    private VolumeScan _internalData;
    /// <summary>
    /// Number of adapters currently holding each volume Guid, counted across all instances and read
    /// or changed only under _referenceCounterLock.
    /// </summary>
    private static readonly Dictionary<Guid, int> _referenceCounter = new Dictionary<Guid, int>();
    private static object _referenceCounterLock = new object();

    public VolumeModelAdapter(ILoggerService loggerService)
    {
      this._loggerService = loggerService;
      this._logger = loggerService.GetLogger(this.GetType());
    }

    public IVolumeModel Data
    {
      get => this._data;
      private set => this._data = value;
    }

    public VolumeScan InternalData
    {
      get => this._internalData;
      private set => this._internalData = value;
    }

    /// <summary>
    /// This and VolumeDefaultBoneValue both return the current model's bone reference value, or 0
    /// when no model is set.
    /// </summary>
    public int VolumeBoneReference => this.GetBoneReferenceValueFromVolumeModel(this.Data);

    public int VolumeDefaultBoneValue => this.GetBoneReferenceValueFromVolumeModel(this.Data);

    public int VolumeMaxGrayValue => this.GetMaxGrayValueFromVolumeModel(this.Data);

    private int GetBoneReferenceValueFromVolumeModel(IVolumeModel volume)
    {
      return volume != null ? (int) volume.EffectiveGrayscaleAdjustment.BoneReferenceValue : 0;
    }

    /// <summary>
    /// For example, 12 bits per voxel gives (1 &lt;&lt; 12) - 1 = 4095.
    /// </summary>
    private int GetMaxGrayValueFromVolumeModel(IVolumeModel volume) => volume == null ? 0 : (1 << volume.DataBitsPerVoxel) - 1;

    /// <summary>
    /// volume must not be null, since its Guid is read on both paths.
    /// </summary>
    public Task InitializeAsync(IVolumeModel volume)
    {
      if (this.Data != null)
      {
        Guid guid = volume.Guid;
        // Same Guid: the adapter already holds a reference, so the count is left unchanged and
        // only the model is swapped and converted again.
        if (guid.Equals(this.Data.Guid))
        {
          this.Data = volume;
          return this.ConvertVolume(volume);
        }
        // A different Guid releases the old reference first, which can remove the old volume's
        // texture.
        this.CleanUp(this.Data.Guid, true);
      }
      this.Data = volume;
      lock (VolumeModelAdapter._referenceCounterLock)
      {
        if (VolumeModelAdapter._referenceCounter.ContainsKey(volume.Guid))
          VolumeModelAdapter._referenceCounter[volume.Guid]++;
        else
          VolumeModelAdapter._referenceCounter.Add(volume.Guid, 1);
      }
      return this.ConvertVolume(volume);
    }

    /// <summary>
    /// Blocks until loading finishes. The load is started on a pool thread, so its completion does
    /// not depend on the calling thread's synchronization context.
    /// </summary>
    public void Initialize(IVolumeModel volume) => Task.Run(() => this.InitializeAsync(volume)).WaitAndUnwrapException(-1, default(CancellationToken));

    /// <summary>
    /// True only after a conversion has completed and set InternalData.
    /// </summary>
    public bool IsInitialized() => this.InternalData != null;

    private Task<IVolumeModelAdapter> ConvertVolume(IVolumeModel volume)
    {
      TaskCompletionSource<IVolumeModelAdapter> taskCompletionSource = new TaskCompletionSource<IVolumeModelAdapter>();
      // On a cache hit the returned task is already complete.
      if (TextureManager.GetInstance().ContainsVolume(volume.Guid))
      {
        this.InternalData = TextureManager.GetInstance().GetVolumeScan(volume.Guid);
        taskCompletionSource.SetResult((IVolumeModelAdapter) this);
      }
      else
      {
        // Voxel sizes and gray values are copied from the model, and the supplier performs the
        // actual load.
        VolumeScan volScan = new VolumeScan(volume.Guid, new Size3D(volume.VoxelSizeX, volume.VoxelSizeY, volume.VoxelSizeZ));
        volScan.DataProperties.MaxGrayValue = this.GetMaxGrayValueFromVolumeModel(volume);
        volScan.DataProperties.BoneGrayValue = this.GetBoneReferenceValueFromVolumeModel(volume);
        volScan.DataProperties.DefaultBoneGrayValue = this.GetBoneReferenceValueFromVolumeModel(volume);
        volScan.VolumeSupplier = (IVolumeSupplier) new VolumeSupplierFENTERIX(this._loggerService, volume);
        Assertion.NotNull((object) volScan, (Expression<Func<object>>) (() => volScan));
        // Captured here so the success continuation sets InternalData on the calling thread's
        // context. Without a synchronization context the default scheduler is used.
        TaskScheduler synchronizationContext = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
        Task<SliceImage3DUShortCli> task = volScan.VolumeSupplier.LoadVolume();
        ((Task) task).ContinueWith(t =>
        {
          // The scan is cached only after a successful load, so a failed or canceled load leaves
          // nothing for later conversions to reuse.
          TextureManager.GetInstance().AddVolumeScan(volScan.OriginalID, volScan);
          this.InternalData = volScan;
          taskCompletionSource.SetResult((IVolumeModelAdapter) this);
        }, default(CancellationToken), TaskContinuationOptions.OnlyOnRanToCompletion, synchronizationContext);
        ((Task) task).ContinueWith(t =>
        {
          this._logger.Info((object) "Loading volume canceled.");
          // Callers awaiting the returned task receive a TaskCanceledException.
          taskCompletionSource.TrySetCanceled();
        }, TaskContinuationOptions.OnlyOnCanceled);
        ((Task) task).ContinueWith(t =>
        {
          // The load's AggregateException is both logged and passed on through the returned task.
          if (t.Exception == null)
            return;
          this._logger.Error((object) "Loading volume failed.", (Exception) t.Exception);
          taskCompletionSource.TrySetException((Exception) t.Exception);
        }, TaskContinuationOptions.OnlyOnFaulted);
      }
      // Callers get this task rather than the load task, so the result is the adapter itself.
      return taskCompletionSource.Task;
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize((object) this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // Prevents a second Dispose from decrementing the reference count again.
      if (this._isDisposed)
        return;
      this.CleanUp(this.Data.Guid, disposing);
      this._isDisposed = true;
    }

    private void CleanUp(Guid guid, bool disposing)
    {
      lock (VolumeModelAdapter._referenceCounterLock)
      {
        // A Guid with no entry makes the indexer throw KeyNotFoundException. Example: two adapters
        // on one Guid give a count of 2, so the first release leaves 1 and returns, and the second
        // reaches 0.
        VolumeModelAdapter._referenceCounter[guid]--;
        // A negative count means more releases than acquisitions for this Guid.
        if (VolumeModelAdapter._referenceCounter[guid] < 0)
          throw new ArgumentOutOfRangeException("guid caused a Raise Condition. Reference count should not be negative! ");
        if (VolumeModelAdapter._referenceCounter[guid] != 0)
          return;
        VolumeModelAdapter._referenceCounter.Remove(guid);
        this._logger.Debug((object) string.Format("TextureManager.GetInstance().DeleteVolume({0}).", (object) guid));
        // Removing the volume inside the lock means a concurrent InitializeAsync for this Guid
        // waits until removal finishes, then counts 1 and finds no cached scan, so the volume is
        // loaded again.
        TextureManager.GetInstance().RemoveVolume(guid, disposing);
      }
    }
  }
}

/*
 * Caches bitmap images of three kinds: preview images loaded by path from the chunk service, and
 * normal and big descriptor icons decoded from bytes that the descriptor manager returns. The
 * preview cache is guarded by a one-slot semaphore, because its load awaits I/O while holding the
 * guard. The icon caches are guarded by locking each dictionary. The synchronous preview getter
 * runs the async path through a helper. A patient registration change clears only the preview
 * cache; icon entries leave only through their invalidate methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Data.Services.Contracts.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.IO;

namespace VelnoLin.Business.MediaManagement;

public class ImageRepository : IImageRepository, IImageRepoCacheController
{
    private readonly IDictionary<string, BitmapImage> _bigDescriptorIconCache;
    private readonly IChunkService _chunkService;
    private readonly IDictionary<string, BitmapImage> _descriptorIconCache;
    private readonly ILogger _logger;
    private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

    private readonly IDictionary<string, BitmapImage> _previewImageCache;
    /// <summary>
    /// Initial count 1 makes this an async-capable mutex, since a lock statement cannot span the
    /// awaits in the preview load.
    /// </summary>
    private readonly SemaphoreSlim _previewImageCacheSemaphore;

    public ImageRepository(IChunkService chunkService, IFenterixEventAggregator eventAggregator,
        IMediaBaseDescriptorManager mediaBaseDescriptorManager,
        ILoggerService loggerService)
    {
        _bigDescriptorIconCache = new Dictionary<string, BitmapImage>();
        _descriptorIconCache = new Dictionary<string, BitmapImage>();
        _previewImageCache = new Dictionary<string, BitmapImage>();
        _previewImageCacheSemaphore = new SemaphoreSlim(1);
        _chunkService = chunkService;
        _mediaBaseDescriptorManager = mediaBaseDescriptorManager;
        // The handler empties the preview cache whenever this event fires, so previews do not
        // outlive a registration change.
        eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientRegistrationChanged);
        _logger = loggerService.GetLogger(GetType());
    }

    public BitmapImage GetPreviewImage(string previewPath, bool forceFetch = false)
    {
        // Blocks the calling thread on the async variant with no way to cancel.
        return AsyncExtensions.CallSynchronous<string, bool, BitmapImage>(GetPreviewImageAsync, previewPath,
            forceFetch, CancellationToken.None);
    }

    public async Task<BitmapImage> GetPreviewImageAsync(string previewPath, bool forceFetch,
        CancellationToken cancellationToken = default)
    {
        // Returns before taking the semaphore, so null or empty paths never contend for it.
        if (string.IsNullOrEmpty(previewPath)) return null;

        await _previewImageCacheSemaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Dropping the entry makes the next check miss, so a cached path with forceFetch true
            // is reloaded from the chunk service and replaces the old bitmap.
            if (forceFetch && _previewImageCache.ContainsKey(previewPath)) _previewImageCache.Remove(previewPath);

            if (_previewImageCache.ContainsKey(previewPath)) return GetCachedPreviewImage(previewPath);

            // The load runs while the semaphore is held, so callers for any other path wait until
            // it finishes. A failed load returns null and caches nothing, so a later call retries.
            var loadedBitmapImage = await LoadAndCachePreviewImageAsync(previewPath!, cancellationToken)
                .ConfigureAwait(false);
            return loadedBitmapImage;
        }
        finally
        {
            _previewImageCacheSemaphore.Release();
        }
    }

    public void InvalidateBigDescriptorIcon(IMediaBaseDescriptorModel? descriptor)
    {
        if (descriptor is not null) InvalidateBigDescriptorIcon(descriptor.LogicalName);
    }

    public void InvalidateBigDescriptorIcon(string descriptorLogicalName)
    {
        lock (_bigDescriptorIconCache)
        {
            _bigDescriptorIconCache.Remove(descriptorLogicalName);
        }
    }

    public void InvalidateDescriptorIcon(IMediaBaseDescriptorModel? descriptor)
    {
        if (descriptor is not null) InvalidateDescriptorIcon(descriptor.LogicalName);
    }

    public void InvalidateDescriptorIcon(string descriptorLogicalName)
    {
        lock (_descriptorIconCache)
        {
            _descriptorIconCache.Remove(descriptorLogicalName);
        }
    }

    public void InvalidatePreviewImage(string previewPath)
    {
        // Uses a blocking Wait, so the calling thread stalls until any in-flight preview load
        // releases the semaphore.
        _previewImageCacheSemaphore.Wait();
        try
        {
            if (_previewImageCache.ContainsKey(previewPath))
            {
                _previewImageCache.Remove(previewPath);
            }
        }
        finally
        {
            _previewImageCacheSemaphore.Release();
        }
    }

    public BitmapImage? TryGetBigDescriptorIcon(IMediaBaseDescriptorModel descriptor)
    {
        return TryGetBigDescriptorIcon(descriptor.LogicalName);
    }

    public BitmapImage? TryGetBigDescriptorIcon(string descriptorLogicalName)
    {
        // Loading inside the lock means a second caller for the same name waits, then finds the
        // cached entry instead of loading again.
        lock (_bigDescriptorIconCache)
        {
            return GetCachedBigDescriptorIcon(descriptorLogicalName) ??
                   TryLoadAndCacheDescriptorIcon(descriptorLogicalName, true);
        }
    }

    public BitmapImage? TryGetDescriptorIcon(IMediaBaseDescriptorModel descriptor)
    {
        return TryGetDescriptorIcon(descriptor.LogicalName);
    }

    public BitmapImage? TryGetDescriptorIcon(string descriptorLogicalName)
    {
        lock (_descriptorIconCache)
        {
            return TryGetCachedDescriptorIcon(descriptorLogicalName) ??
                   TryLoadAndCacheDescriptorIcon(descriptorLogicalName);
        }
    }


    /// <summary>
    /// Expects the caller to hold the lock on the big icon cache; reading without it would race the
    /// Add in the loader.
    /// </summary>
    private BitmapImage GetCachedBigDescriptorIcon(string logicalName)
    {
        if (!_bigDescriptorIconCache.ContainsKey(logicalName))
        {
            return null;
        }

        return _bigDescriptorIconCache[logicalName];
    }


    private BitmapImage? GetCachedPreviewImage(string previewPath)
    {
        return _previewImageCache.ContainsKey(previewPath) ? _previewImageCache[previewPath] : null;
    }

    private void InvalidateCaches()
    {
        _previewImageCacheSemaphore.Wait();
        try
        {
            _previewImageCache.Clear();
        }
        finally
        {
            _previewImageCacheSemaphore.Release();
        }
    }

    /// <summary>
    /// Must run with the preview semaphore held, because it writes the cache dictionary without
    /// further guarding. Any exception, including from the chunk service or decoding, is logged as
    /// a warning and turned into null.
    /// </summary>
    private async Task<BitmapImage?> LoadAndCachePreviewImageAsync(string previewPath, CancellationToken ct)
    {
        try
        {
            var loadedStream =
                await _chunkService.LoadAsync(previewPath, ct).ConfigureAwait(false);
            var memoryStream = await loadedStream.ToMemoryStreamAsync().ConfigureAwait(false);

            var loadedBitmapImage = memoryStream.ToBitmapImage();

            // Guards against Add throwing on a key that is already present.
            if (!_previewImageCache.ContainsKey(previewPath)) _previewImageCache.Add(previewPath, loadedBitmapImage);

            return loadedBitmapImage;
        }
        catch (Exception e)
        {
            _logger.Warn("Failed to load preview image", e);
            return null;
        }
    }


    private BitmapImage? TryGetCachedDescriptorIcon(string logicalName)
    {
        if (!_descriptorIconCache.ContainsKey(logicalName)) return null;

        return _descriptorIconCache[logicalName];
    }

    private BitmapImage? TryLoadAndCacheDescriptorIcon(string logicalName, bool big = false)
    {
        // The big flag selects both the icon variant requested and the cache that receives it.
        // Null data returns null without caching, so the manager is asked again on every later
        // call.
        var iconData = _mediaBaseDescriptorManager.TryGetIconData(logicalName, big);
        if (iconData == null) return null;

        try
        {
            using var memoryStream = new MemoryStream(iconData);
            var bitMapImage = memoryStream.ToBitmapImage();
            // Add throws on a duplicate key; callers avoid that by checking the cache under the
            // same lock before loading.
            if (!big) _descriptorIconCache.Add(logicalName, bitMapImage);
            else _bigDescriptorIconCache.Add(logicalName, bitMapImage);
            return bitMapImage;
        }
        catch (Exception e)
        {
            // Decoding or caching failures are logged as errors and reported as null, leaving the
            // cache unchanged.
            _logger.Error("Couldn't load descriptor icon for logical name '" + logicalName + "'", e);
            return null;
        }
    }

    private void OnPatientRegistrationChanged(PatientRegistrationChangedEventArgs action)
    {
        // Only previews are cleared here; descriptor icons remain cached across registration
        // changes.
        InvalidateCaches();
    }
}

/*
 * Persists a new media object, maintains its preview thumbnail and descriptor, reloads stored base
 * metadata and drops its object references on disposal. Insert runs under the instance lock in a
 * fixed order: it detaches children for matching panorama descriptors, saves metadata, fills a
 * default name, settles the state and saves the record. It then writes any binary content and
 * saves the record again with the file path. Descriptor sharpening picks a logical name from two
 * helpers and saves the record only when the change is allowed and the descriptor resolves.
 */
namespace VelnoLin.Business.MediaManagement.MediaBase
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.Model.Contracts.ExternalMetadata;
    using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
    using VelnoLin.Business.OrderManagement.Contracts;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Data.Dto.Media;
    using VelnoLin.Data.MediaManagement.Contracts;
    using VelnoLin.Tools.Extensions.Logging.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.Exceptions;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Types;

    /// <summary>
    /// Central definition of a media object.
    /// </summary>
#pragma warning disable SA1204 // StaticElementsMustAppearBeforeInstanceElements
    public abstract partial class MediaBaseModel : NotifyPropertyChangedBase, IMediaBaseModelRoot, INewMediaBaseModel, IMediaBaseModelInternal, IDeleteMediaBaseModel, IHideMediaBaseModel
    {
        /// <summary>
        /// Prefix matched case-insensitively by IsPanoramaWithPossiblePostfix; descriptors starting
        /// with it and ending in P1, P2 or P10 trigger the child detachment in Insert.
        /// </summary>
        private const string PanoramicLogicalName = "XRay2D.Extraoral.Panorama";

        /// <summary>
        /// Insert method
        /// </summary>
        /// <param name="keepStateIncomplete">keepStateIncomplete parameter</param>
        /// <exception cref="FenterixNotAllowedException">Is thrown when Insert is called for a media base that is already persistent, i.e. already has an Id.</exception>
        public void Insert(bool keepStateIncomplete = false)
        {
            lock (_lock)
            {
                // A zero Id marks an object that was never persisted, so a second Insert throws
                // instead of writing a duplicate record.
                if (Id != 0)
                {
                    throw new FenterixNotAllowedException($"It is not allowed to call Insert() on the media object {Id}, because it is already persistent.");
                }

                try
                {
                    _logger.Log($"Inserting media base... Media-Descriptor: ({MediaDescriptor}), Guid: {Guid}");

                    var stopwatch = Stopwatch.StartNew();
                    // Runs before anything is saved, so children are detached and patients
                    // reassigned before the metadata and record are written.
                    ApplyFmxFixIfNecessary();

                    SaveMetaDataInternal();

                    // An empty name becomes the descriptor's short name, a dash and the Guid; a
                    // short name X with Guid G gives "X - G".
                    if (Name.IsNullOrEmpty())
                    {
                        var logicalName = _mediaDescriptorNameResolver.ShortName(MediaDescriptor);
                        Name = logicalName + " - " + Guid;
                    }

                    // Media without binary content and without a codec requirement become Complete
                    // here; keepStateIncomplete leaves the state untouched both here and after the
                    // binary write.
                    if (!CodecRequired && !keepStateIncomplete)
                    {
                        this.MediaBase.State = MediaState.Complete;
                    }

                    // The record is saved now and again after binary content is written, once the
                    // file path and final state are known.
                    SaveMediaBaseInternal();

                    if (HasBinaryData)
                    {
                        string filePath = GetFilepath();
                        var contentType = ContentType;
                        IVolumeSaver saver = _loaderSaverLocator.GetVolumeSaver(contentType);
                        // The volume saver is used only when one exists for the content type and
                        // this object is a volume model; otherwise the generic saver produces a
                        // stream that is written to the file path.
                        if (saver != null && this is IVolumeModel volume)
                        {
                            saver.Save(filePath, volume);
                        }
                        else
                        {
                            Stream stream = _loaderSaverLocator.GetSaver(contentType).Save(this);
                            SaveBinaryData(filePath, stream);
                        }

                        this.MediaBase.FilePath = filePath;

                        if (!keepStateIncomplete)
                        {
                            this.MediaBase.State = MediaState.Complete;
                        }

                        _mediaBaseDataService.Save(this.MediaBase);
                    }

                    // The preview is written only when flagged as modified, and the flag is reset
                    // so a later Insert does not write it again.
                    if (_previewImageModified)
                    {
                        SavePreviewStream(PreviewImage.ToJpgStream());
                        _previewImageModified = false;
                    }

                    IsLoaded = true;

                    stopwatch.Stop();
                    _logger.Log($"Media base inserted. Media-Descriptor: ({MediaDescriptor}), Guid: {Guid}, Id: {Id}, Overall Duration: {stopwatch.Elapsed}");
                }
                catch (Exception exception)
                {
                    // Any failure in the sequence is logged and rethrown as FenterixWriteException
                    // with the original as inner exception; saves completed before the failure are
                    // not undone here.
                    string message = $"Failed to save media with logical name '{MediaDescriptor.LogicalName}', exception: {exception}";
                    _logger.LogError(message);
                    throw new FenterixWriteException(message, exception);
                }
            }
        }

        /// <summary>
        /// ReplacePreviewImage method
        /// </summary>
        /// <param name="replacementImage"><see cref="BitmapSource"/> containing the new preview image</param>
        public void ReplacePreviewImage(BitmapSource replacementImage)
        {
            // Each axis is scaled separately to 150 pixels, so the aspect ratio is not kept: a
            // 600x300 image gets factors 0.25 and 0.5. The new preview is saved at once rather
            // than flagged for Insert.
            _previewImage = new TransformedBitmap(
                replacementImage,
                new ScaleTransform(150d / replacementImage.PixelWidth, 150d / replacementImage.PixelHeight));

            SavePreviewStream(_previewImage.ToJpgStream());
        }

        /// <summary>
        /// ChangeDescriptor method
        /// </summary>
        /// <param name="newDescriptor">New value of the media descriptor</param>
        public void ChangeDescriptor(IMediaBaseDescriptorModel newDescriptor)
        {
            MediaDescriptor = newDescriptor;
        }

        /// <summary>
        /// SharpenDescriptorIfPossible method
        /// </summary>
        public void SharpenDescriptorIfPossible()
        {
            // The constant-zoom result takes precedence; artifact-reduction sharpening is
            // consulted only when it returns null.
            var logicalName = PanoramaConstantZoomSharpening() ?? PanoramaArtifactReductionSharpening();

            if (logicalName == null)
            {
                return;
            }

            if (!DescriptorChangeAllowedTo(logicalName))
            {
                return;
            }

            // If any of the three checks fails, the descriptor stays unchanged and nothing is
            // saved.
            var mediaBaseDescriptorModel = _mediaBaseDescriptorManager.TryGetByLogicalName(logicalName);
            if (mediaBaseDescriptorModel == null)
            {
                return;
            }

            MediaDescriptor = mediaBaseDescriptorModel;
            _mediaBaseDataService.Save(this.MediaBase);
        }

        /// <summary>
        /// UpdateAnatomicRegions method
        /// </summary>
        /// <param name="updatedAnatomicRegions">String containing updated anatomic regions discovery</param>
        public void UpdateAnatomicRegions(string updatedAnatomicRegions)
        {
            // Replaces the whole region collection rather than merging into the existing one.
            ClassicRegions = ClassicRegionCollection.SafeDeserialize(updatedAnatomicRegions);
        }

        public void RefreshMediaBaseMetadata() => LoadBaseMetadata();

        /// <summary>
        /// Disposes of unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        /// <param name="disposing">Value indicating whether unnamaged resources
        /// should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (_disposed)
            {
                return;
            }

            // Only the references to parent, patient and order are dropped; nothing else is
            // released here.
            _parentNode = null;
            _patient = null;
            _order = null;

            _disposed = true;
        }

        /// <summary>
        /// Empty hook that derived classes can override.
        /// </summary>
        protected virtual void DoRefreshMetadata(IAcquisitionInfoSource acquisitionInfoSource)
        {
        }

        /// <summary>
        /// Empty hook that derived classes can override.
        /// </summary>
        protected virtual void StoreDerivedMetadata()
        {
        }

        /// <summary>
        /// Casts to string, so it relies on its caller having checked the type; the comparison is
        /// case-sensitive, so "...P10" matches and "...p10" does not.
        /// </summary>
        private static bool EndsWithAny(object toExamine, params string[] possiblePostfixes) => possiblePostfixes.Any(p => ((string)toExamine).EndsWith(p));

        /// <summary>
        /// The short-circuiting &amp;&amp; ensures EndsWithAny, with its cast, is reached only for
        /// strings that carry the panorama prefix.
        /// </summary>
        private static bool IsPanoramaWithPossiblePostfix(object mediaDescriptorLogicalName) =>
            (mediaDescriptorLogicalName as string)?.StartsWith(PanoramicLogicalName, StringComparison.InvariantCultureIgnoreCase) == true &&
            EndsWithAny(mediaDescriptorLogicalName, "P1", "P2", "P10");

        /// <summary>
        /// Forwards any change inside the region collection as a change of the ClassicRegions
        /// property.
        /// </summary>
        private void ClassicRegionsOnCollectionChanged(object sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(nameof(ClassicRegions));
        }

        private void ApplyFmxFixIfNecessary()
        {
            if (!IsPanoramaWithPossiblePostfix(MediaDescriptor.LogicalName))
            {
                return;
            }

            lock (_treeLock)
            {
                foreach (MediaBaseModel child in _children)
                {
                    // Each child is detached from this node and given this node's patient.
                    child._parentNode = null;
                    child.SetPatient(Patient);

                    // Only a child left without a patient and with exactly one child node can
                    // inherit a patient from that grandchild.
                    if (child.Patient != null || child.ChildNodes.Count() != 1)
                    {
                        continue;
                    }

                    var grandChild = child.ChildNodes.Single() as MediaBaseModel;
                    if (grandChild?.Patient == null)
                    {
                        continue;
                    }

                    // The patient moves from the grandchild up to the child, so it stays assigned
                    // to just one of the two.
                    child.Patient = grandChild.Patient;
                    grandChild.Patient = null;
                }

                // After the loop this node has no children left.
                _children.Clear();
            }
        }

        private void LoadBaseMetadata()
        {
            // With no stored metadata, every field keeps its current value.
            var mediaBaseMetadata = _baseNamespace.TryLoadMetadataFor<IMediaBaseModel, MediaBaseMetadata>(this);
            if (mediaBaseMetadata == null)
            {
                return;
            }

            // An empty stored name keeps the current Name instead of clearing it.
            if (!mediaBaseMetadata.Name.IsNullOrEmpty())
            {
                Name = mediaBaseMetadata.Name;
            }

            _calculatedMemorySize = mediaBaseMetadata.CalculatedMemorySize;
            _customDap = mediaBaseMetadata.CustomDap;
            // Keeps the loaded value as the unmodified baseline beside the current custom DAP.
            _unmodifiedCustomDap = _customDap;
            _customRegion = mediaBaseMetadata.CustomRegion;
        }
    }
}

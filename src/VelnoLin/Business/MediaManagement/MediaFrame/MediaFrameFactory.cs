/*
 * Maps a media model type or media summary container type, plus an optional volume projection
 * hint, to a media frame interface type. It then resolves a frame of that type from the container
 * and attaches default annotations that depend on the frame kind. The main path runs
 * CreateNewAndSetMedia, CreateNewForMedia, GetFrameType, TryGetFrameType, then CreateNew,
 * CreateNewWithoutDefaultAnnotations, CallResolve and AddDefaultAnnotations. The capability and
 * memory-cost queries reuse one prototype frame per frame type instead of building a new frame.
 * Each prototype is held weakly in a dictionary guarded by a lock. The constructor resolves the
 * logger and the presentation configuration, then applies the configured performance mode to the
 * visualization library's static presentation settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Tools;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Memory;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// An instance of this type is instantiated by a <see cref="IFenterixContainer" /> and registered as singleton.
    /// 
    /// Determines the media frame type with respect to a media and a <see cref="VolumeProjectionType" />.
    /// See method <see cref="GetFrameType(Type,Nullable{VolumeProjectionType})" />.
    /// 
    /// Constructs a new media frame from a given media frame type. See method <see cref="CreateNew"/> and <see cref="CreateNewForMedia" />.
    /// </summary>
    public class MediaFrameFactory : IMediaFrameFactory
    {
        /// <summary>
        /// Resolved once in the constructor and only read there, to apply the performance mode;
        /// later changes to the configuration object are not reapplied.
        /// </summary>
        private SidexisPresentationConfiguration _cfg;

        #region Constructors and Member Variables
        private readonly IFenterixContainer _container;
        private readonly ILogger _logger;

        /// <summary>
        /// Holds one weak reference per frame interface type to a prototype frame, so the garbage
        /// collector may reclaim a prototype that nothing else uses. Every read and write goes
        /// through GetPrototype under a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<Type, FenterixWeakReference<IMediaFrameModel>> _mediaPrototypes;

        readonly Type[] AvailableMediaFrameInterfaces;
        readonly HashSet<Type> _mediaFrameInterfaces;

        #endregion



        #region Media Frame Presentation Settings
        /// <summary>
        /// Writes to static settings of the visualization library, so the chosen mode applies
        /// process-wide, not only to frames from this factory. A mode other than LOW, HIGH or MID
        /// leaves the settings as they were.
        /// </summary>
        void SynchronizePresentationSettings(SidexisPresentationConfiguration cfg)
        {
            switch (cfg.PerformanceMode)
            {
                case VelnoLin.Business.MediaManagement.Contracts.Configuration.SidexisPresentationConfiguration.VisualizationPerformanceMode.LOW:
                    Evvovik.Quatato.Visualization.PresentationConfiguration.SetToLowPerformance();
                    break;
                case VelnoLin.Business.MediaManagement.Contracts.Configuration.SidexisPresentationConfiguration.VisualizationPerformanceMode.HIGH:
                    Evvovik.Quatato.Visualization.PresentationConfiguration.SetToHighPerformance();
                    break;
                case VelnoLin.Business.MediaManagement.Contracts.Configuration.SidexisPresentationConfiguration.VisualizationPerformanceMode.MID:
                    Evvovik.Quatato.Visualization.PresentationConfiguration.SetToMidPerformance();
                    break;
            }
        }
        #endregion

        #region Determination of Media Frame Type

        /// <summary>
        /// Determines the media frame type with respect to a media kind and <see cref="VolumeProjectionType" />. Returns null if no media frame type can be determined.
        /// </summary>
        public Type TryGetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = null)
        {
            // The checks run in order and the first match wins. Raster images ignore the hint: a
            // raster image model with hint Slice still maps to IMediaFrameRasterImageModel.
            if (typeof(IRasterImageModel).IsAssignableFrom(mediaBaseModelType))
            {
                return typeof(IMediaFrameRasterImageModel);
            }

            // CAD/CAM cases and surfaces only have a 3D frame, so any other hint, including null,
            // returns null instead of falling through to the volume check.
            if (typeof(ICadCamCaseModel).IsAssignableFrom(mediaBaseModelType))
            {
                if (volumeProjectionHint == VolumeProjectionType.Perspective3D)
                {
                    return typeof(IMediaFrameVol3DModel);
                }
                return null;
            }

            if (typeof(ISurfaceModel).IsAssignableFrom(mediaBaseModelType))
            {
                if (volumeProjectionHint == VolumeProjectionType.Perspective3D)
                {
                    return typeof(IMediaFrameVol3DModel);
                }
                return null;
            }
            
            // A volume needs an explicit hint; with a null hint it returns null. For example, a
            // volume model with ThickSlice maps to IMediaFrameVolThickSliceModel. A hint value not
            // listed in the switch also ends at the final null.
            if (typeof(IVolumeModel).IsAssignableFrom(mediaBaseModelType) && volumeProjectionHint.HasValue)
            {
                switch (volumeProjectionHint.Value)
                {
                    case VolumeProjectionType.Perspective3D:
                        return typeof(IMediaFrameVol3DModel);
                    case VolumeProjectionType.Slice:
                        return typeof(IMediaFrameVolSliceModel);
                    case VolumeProjectionType.SliceCurved:
                        return typeof(IMediaFrameVolSliceCurvedModel);
                    case VolumeProjectionType.ThickSlice:
                        return typeof(IMediaFrameVolThickSliceModel);
                    case VolumeProjectionType.Panorama:
                        return typeof(IMediaFrameVolPanoramaModel);
                }
            }
            return null;
        }

        /// <summary>
        /// Repeats the TryGetFrameType mapping for summary container types, so a frame kind added
        /// in one method must also be added in the other. A raster container ignores the hint;
        /// surface and CAD/CAM containers need Perspective3D; volume containers need any listed
        /// hint.
        /// </summary>
        public Type TryGetFrameTypeByMediaSummaryContainerType(Type mediaSummaryContainerType, VolumeProjectionType? volumeProjectionHint = null)
        {
            if (typeof(IRasterImageContainer).IsAssignableFrom(mediaSummaryContainerType))
            {
                return typeof(IMediaFrameRasterImageModel);
            }

            if (typeof(ISurfaceContainer).IsAssignableFrom(mediaSummaryContainerType)
                && volumeProjectionHint == VolumeProjectionType.Perspective3D)
            {
                return typeof(IMediaFrameVol3DModel);
            }

            if (typeof(ICadCamCaseContainer).IsAssignableFrom(mediaSummaryContainerType)
                && volumeProjectionHint == VolumeProjectionType.Perspective3D)
            {
                return typeof(IMediaFrameVol3DModel);
            }

            if (typeof(IVolumeContainer).IsAssignableFrom(mediaSummaryContainerType)
                && volumeProjectionHint.HasValue)
            {
                switch (volumeProjectionHint.Value)
                {
                    case VolumeProjectionType.Perspective3D:
                        return typeof(IMediaFrameVol3DModel);
                    case VolumeProjectionType.Slice:
                        return typeof(IMediaFrameVolSliceModel);
                    case VolumeProjectionType.SliceCurved:
                        return typeof(IMediaFrameVolSliceCurvedModel);
                    case VolumeProjectionType.ThickSlice:
                        return typeof(IMediaFrameVolThickSliceModel);
                    case VolumeProjectionType.Panorama:
                        return typeof(IMediaFrameVolPanoramaModel);
                }
            }
            return null;
        }

        /// <summary>
        /// See <see cref="TryGetFrameType(System.Type,System.Nullable{VolumeProjectionType})" />.
        /// </summary>
        public Type GetFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = null)
        {
            // Turns the null result of TryGetFrameType into a logged
            // FenterixNotSupportedException, for callers that cannot continue without a frame
            // type.
            var t = TryGetFrameType(mediaBaseModelType, volumeProjectionHint);
            if (t == null)
            {
                _logger.Error("Cannot determine media frame type for media category " + mediaBaseModelType.Name +
                              ", volume projection hint: " + volumeProjectionHint);
                throw new FenterixNotSupportedException(string.Format("Cannot determine media frame type for media category {0}  and volume projection hint {1}",
                    mediaBaseModelType.Name, volumeProjectionHint));
            }
            return t;
        }

        /// <summary>
        /// See <see cref="TryGetFrameType(System.Type,System.Nullable{VolumeProjectionType})" />.
        /// </summary>
        private bool HasFrameType(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = null)
        {
            return TryGetFrameType(mediaBaseModelType, volumeProjectionHint) != null;
        }

        public Type TryGetFrameType(IMediaBaseModel baseModel, VolumeProjectionType? volumeProjectionHint = null)
        {
            // Uses the runtime type, so the interfaces the concrete media class implements decide
            // the frame type, not the static type of the argument.
            return TryGetFrameType(baseModel.GetType(), volumeProjectionHint);
        }

        public Type GetFrameType(IMediaBaseModel mediaModel, VolumeProjectionType? volumeProjectionHint = null)
        {
            return GetFrameType(mediaModel.GetType(), volumeProjectionHint);
        }

        private bool HasFrameType(IMediaBaseModel mediaModel, VolumeProjectionType? volumeProjectionHint = null)
        {
            return TryGetFrameType(mediaModel, volumeProjectionHint) != null;
        }

        #endregion

        #region Construction of Media Frame Model Objects
        /// <summary>
        /// CreateNewWithoutDefaultAnnotations throws rather than returning null, so
        /// AddDefaultAnnotations always receives a resolved frame. The annotations are added after
        /// resolution, on the new instance.
        /// </summary>
        public IMediaFrameModel CreateNew(Type mediaFrameType)
        {
            IMediaFrameModel result = CreateNewWithoutDefaultAnnotations(mediaFrameType);

            AddDefaultAnnotations(result);
            
            return result;
        }

        public IMediaFrameModel CreateNewWithoutDefaultAnnotations(Type mediaFrameType) 
        {
            // Resolves the frame through the container by calling CallResolve with mediaFrameType
            // as its generic argument. CallResolve logs and returns null on any resolve failure,
            // so a failed resolve is turned into FenterixNotSupportedException here instead of
            // surfacing the container exception.
            IMediaFrameModel result = this.CallGenericMethod<MediaFrameFactory, IMediaFrameModel>(this.GetMethodName(i => i.CallResolve<IMediaFrameModel>()), new[] { mediaFrameType });
            // A null here means CallResolve caught a container exception and logged it; this
            // second log line adds the requested frame type before throwing.
            if (result == null)
            {
                _logger.Error("MediaFrameFactory: Cannot construct new media frame for type " + mediaFrameType);
                throw new FenterixNotSupportedException(string.Format("MediaFrameType {0} is not supported.", mediaFrameType));
            }
            
            return result;
        }
        
        /// <summary>
        /// The checks are independent, not else-if, so a frame that implements several of these
        /// interfaces receives the annotations of each matching branch, in this order. A frame
        /// implementing none of them gets no annotations.
        /// </summary>
        public void AddDefaultAnnotations(IMediaFrameModel frame)
        {
            if (frame is IMediaFrameVol3DModel)
            {
                frame.AddAnnotation(new OrientationSelector3DAnnotationModel());
            }

            if (frame is IMediaFrameVolSliceProjection)
            {
                frame.AddAnnotation(new ScaleAnnotationModel());
                frame.AddAnnotation(new OrientationIndicator3DAnnotationModel());
            }

            if (frame is IMediaFrameRasterImageModel)
            {
                frame.AddAnnotation(new MirroringAnnotationModel());
                frame.AddAnnotation(new OrientationAnnotationModel());
                frame.AddAnnotation(new ScaleAnnotationModel());
            }

            if (frame is IMediaFrameVolPanoramaModel)
            {
                frame.AddAnnotation(new OrientationIndicator3DAnnotationModel());
            }
        }

        /// <summary>
        /// See <see cref="CreateNew(System.Type)" />
        /// </summary>
        public IMediaFrameModel CreateNewForMedia(Type mediaBaseModelType, VolumeProjectionType? volumeProjectionHint = null)
        {
            // Throws from GetFrameType when no frame type fits the media and hint. It also throws
            // from CreateNewWithoutDefaultAnnotations when the container cannot resolve that type.
            // In both cases nothing is returned.
            return CreateNew(GetFrameType(mediaBaseModelType, volumeProjectionHint));
        }

        /// <summary>
        /// Throws FenterixNotSupportedException when no frame type exists for the media and hint, or
        /// when the chosen frame rejects the media. MediaRoot is only set after Accepts has passed.
        /// </summary>
        public IMediaFrameModel CreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint = null)
        {
            // The frame comes back freshly resolved, with its default annotations already
            // attached, before Accepts is asked about the media.
            var frame = CreateNewForMedia(media.GetType(), volumeProjectionSceneHint);
            if (!frame.Accepts(media))
            {
                _logger.Error("Selected media frame type " + frame +
                              "for " + media.MediaDescriptor.Category + ", hint: " + volumeProjectionSceneHint +
                              " does not accept the media.");
                throw new FenterixNotSupportedException(
                    string.Format("Cannot determine media frame type for media category {0}  and volume projection hint {1}",
                        media.MediaDescriptor.Category,
                        volumeProjectionSceneHint));
            }
            frame.MediaRoot = media;
            return frame;
        }


        /// <summary>
        /// Answers from the cached prototype instead of resolving a new frame, so repeated checks
        /// for the same frame type reuse one instance while it is still alive. It returns false
        /// without throwing when no frame type fits.
        /// </summary>
        public bool CanCreateNewAndSetMedia(IMediaBaseModel media, VolumeProjectionType? volumeProjectionSceneHint = null)
        {
            var mediaFrameModel = TryGetMediaFrameModel(media, volumeProjectionSceneHint);
            if (mediaFrameModel == null)
            {
                return false;
            }

            return mediaFrameModel.Accepts(media);
        }



        /// <summary>
        /// Same check as the media overload, but the frame type comes from the summary container's
        /// runtime type and Accepts is asked about the container.
        /// </summary>
        public bool CanCreateNewAndSetMedia(IMediaSummaryContainer mediaSummaryContainer,
            VolumeProjectionType? volumeProjectionSceneHint = null)
        {
            var mediaFrameModel = TryGetMediaFrameModel(mediaSummaryContainer, volumeProjectionSceneHint);
            if (mediaFrameModel == null)
            {
                return false;
            }

            return mediaFrameModel.Accepts(mediaSummaryContainer);
        }


        /// <summary>
        /// Calculates the memory consumption of data that are loaded and stored for the MediaRoot property of a  
        /// MediaFrameModel.<br></br>
        /// This is mainly used to predict memory consumption. The evaluation of memory costs is encapsulated in this 
        /// factory to provide a generic access for all MediaFrameTemplateSelectors.
        /// </summary>
        /// <param name="media">The mediaBaseModel for which the mem cost are requested.</param>
        /// <param name="volumeProjectionType">The VolumeProjectType of the requested MediaFrameModel.</param>
        public IEnumerable<MemCostToken> CalcCreateNewAndSetMediaMemCost(IMediaBaseModel media, VolumeProjectionType? volumeProjectionType = null)
        {
            // Returns an empty sequence, not an exception, when no frame type fits or the
            // prototype rejects the media. Callers therefore cannot tell "no cost" from "not
            // supported" by the result alone.
            var mediaFrameModel = TryGetMediaFrameModel(media, volumeProjectionType);
            if ((mediaFrameModel == null) || (!mediaFrameModel.Accepts(media)))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            // The cost estimate is delegated to the shared prototype, so it reflects that frame
            // type's own rules for loading the media root.
            return mediaFrameModel.CalcSetMediaRootMemCost(media);
        }



        public IMediaFrameModel Copy(IMediaFrameModel source)
        {
            // Resolves by the source's concrete runtime type rather than a frame interface, so the
            // container must be able to resolve that class. Unlike CreateNew, no default
            // annotations are added before CopyTo runs.
            var result = CreateNewWithoutDefaultAnnotations(source.GetType());
            source.CopyTo(result);
            return result;
        }

        #endregion


        #region Prototyping
        /// <summary>
        /// In this factory we store a prototype model for each registered type and return the same
        /// instance on demand.
        /// It is also used to calculate memory costs for the models.<br></br>
        /// </summary>
        private IMediaFrameModel TryGetMediaFrameModel(IMediaBaseModel media, 
            VolumeProjectionType? volumeProjectionSceneHint = null)
        {
            // Shares the frame type lookup with CreateNewAndSetMedia, so a capability answer and
            // the later creation agree on the frame type for the same media and hint.
            var t = TryGetFrameType(media, volumeProjectionSceneHint);
            if (t != null)
            {
                return GetPrototype(t);
            }
            return null;
        }


        private IMediaFrameModel TryGetMediaFrameModel(IMediaSummaryContainer mediaSummaryContainer,
            VolumeProjectionType? volumeProjectionSceneHint = null)
        {
            // Uses the container's runtime type with the summary container mapping, not the media
            // model mapping.
            var t = TryGetFrameTypeByMediaSummaryContainerType(mediaSummaryContainer.GetType(), volumeProjectionSceneHint);
            if (t != null)
            {
                return GetPrototype(t);
            }
            return null;
        }



        /// <summary>
        /// Returns a shared instance, so callers must not store media or other state on it.
        /// Prototypes are built through CreateNew and so carry default annotations.
        /// </summary>
        private IMediaFrameModel GetPrototype(Type requestedType)
        {
            IMediaFrameModel result;
            // Lookup, creation and store happen under one lock, so two threads asking for the same
            // type cannot create two prototypes. Container resolution inside CreateNew therefore
            // also runs while the lock is held.
            lock (_mediaPrototypes)
            {
                if (_mediaPrototypes.TryGetValue(requestedType, out var mediaFrameModel))
                {
                    // A null target means the earlier prototype was collected; a new one is
                    // created and the dictionary entry replaced, so at most one live prototype
                    // exists per type.
                    result = mediaFrameModel.Target;
                    if (result == null)
                    {
                        result = CreateNew(requestedType);
                        _mediaPrototypes[requestedType] = new FenterixWeakReference<IMediaFrameModel>(result);
                    }
                }
                else
                {
                    // If CreateNew throws, nothing is added and the exception reaches the caller;
                    // the next request tries to create the prototype again.
                    result = CreateNew(requestedType);
                    _mediaPrototypes.Add(requestedType, new FenterixWeakReference<IMediaFrameModel>(result));
                }
            }
            return result;
        }


        #endregion

        #region Help functions
        /// <summary>
        /// Calls Resolve on container. Declared as generic to extract the type name. 
        /// Happens in method <see cref="CreateNewWithoutDefaultAnnotations"/>
        /// </summary>
        private object CallResolve<TMediaFrame>()
        {
            // Any exception from the container is caught and logged, and null is returned. This
            // turns a resolve failure into the null that CreateNewWithoutDefaultAnnotations checks
            // for.
            try
            {
                // TMediaFrame is the frame type given to CallGenericMethod at run time, so this
                // resolves that exact type and not IMediaFrameModel.
                return _container.Resolve<TMediaFrame>();
            }
            catch (Exception ex)
            {
                _logger.Error("Could not construct media frame.", ex);
                return null;
            }
        }

        public MediaFrameFactory(IFenterixContainer container)
        {
            _container = container;
            // The logger is resolved before anything else, because the frame type and construction
            // methods log through it when they fail.
            _logger = container.Resolve<ILoggerService>().GetLogger(GetType());
            _mediaPrototypes = new Dictionary<Type, FenterixWeakReference<IMediaFrameModel>>();

            AvailableMediaFrameInterfaces = new[]
            {
                typeof(Evvovik.Quatato.MediaManagement.Framework.VisualizationInterface.IMediaFrameRasterImageModel),
                typeof(Evvovik.Quatato.MediaManagement.Framework.VisualizationInterface.IMediaFrameVol3DModel),
                typeof (SIVisu.Model.Contract.Specialization.OrthoPanorama.IOrthoPanoramaRootModel),
                typeof (SIVisu.Model.Contract.Specialization.Volume.Segment.ISegmentIntersectionModel),
                typeof (SIVisu.Model.Contract.Specialization.Volume.SegmentCaseConnection.ISegmentCaseConnectionModel),
            };

            // Resolving the configuration in the constructor means a missing registration fails
            // construction of the factory itself rather than a later call.
            _cfg = container.Resolve<SidexisPresentationConfiguration>();

            // Runs on every construction and overwrites the visualization library's static
            // performance settings with the configured mode.
            SynchronizePresentationSettings(_cfg);

            _mediaFrameInterfaces = new HashSet<Type>(AvailableMediaFrameInterfaces);
        }



        #endregion

    }
}

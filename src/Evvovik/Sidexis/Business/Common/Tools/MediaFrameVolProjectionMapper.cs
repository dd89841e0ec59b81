using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using Point = System.Windows.Point;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    /// The <see cref="MediaFrameVolProjectionMapper" /> is used to map from one <see cref="IMediaFrameVolProjection"/> 
    /// instance to another.
    /// </summary>
    /// <remarks>
    /// In general the <see cref="MediaFrameVolProjectionMapper"/> should be used in a specific but reversible way. 
    /// This means that it is not recommended to use two different <see cref="MediaFrameVolProjectionMapper"/> 
    /// instances to first map a source to a destination, for example from one <see cref="MediaFrameVolPanoramaModel"/> 
    /// to a <see cref="MediaFrameVolSliceModel"/>,  
    /// and then inversely map to the original <see cref="MediaFrameVolPanoramaModel"/> instance using a different 
    /// <see cref="MediaFrameVolProjectionMapper"/> instance. 
    /// The <see cref="MediaFrameVolProjectionMapper"/> stores some mapped values that are not supported by the destination.
    /// </remarks>
    public sealed class MediaFrameVolProjectionMapper : IMediaFrameVolProjectionMapper
    {
        private readonly MediaFramePropertyStore _propertyStore;
        private readonly TypeMapper _mapper;

        public MediaFrameVolProjectionMapper()
        {
            _propertyStore = new MediaFramePropertyStore();
            _mapper = new TypeMapper();

            // Map vectors
            _mapper
                .DefineMap<Vector3D>()
                .Prop(i => i.X)
                .Prop(i => i.Y)
                .Prop(i => i.Z);

            _mapper
                .DefineMap<Vector>()
                .Prop(i => i.X)
                .Prop(i => i.Y);

            // Filters are copied, not shared, so editing one view's filter leaves the other
            // unchanged.
            _mapper
                .DefineMap<IFilterChainElement>()
                .Ctor(i => new FilterChainElement(i.Filter.Copy(), i.IsActive));

            _mapper.DefineMap<IMediaFrameModel>()
                .Prop(
                    i => i.X)
                .Prop(
                    i => i.Y)
                .Prop(
                    i => i.Padding)
                .Action((src, dest) =>
                {
                    // Only annotations that are mappable and user-defined are kept, as copies,
                    // under a key that includes the source type name. For a source of type
                    // MediaFrameVolSliceModel the key is "Annotations_MediaFrameVolSliceModel".
                    _propertyStore.SaveRemainingProperty(dest,
                        "Annotations_" + src.GetType().Name,
                        src.Annotations
                            .Where(it => it.IsMappable() && it.IsUserDefinedAnnotation())
                            .Select(it => it.Copy())
                            .ToList());
                })
                .Action((src, dest) =>
                {
                    // The annotations read back here are not applied to the destination; the loop
                    // body does nothing with them.
                    _propertyStore.GetRemainingProperty<IEnumerable<IAnnotationModel>>(dest,
                        "Annotations_" + dest.GetType().Name)?.ForEach(it =>
                        { 
                        });
                })
                 .Action((src, dest) =>
                {
                    // Each filter element is cloned through the IFilterChainElement map, which
                    // copies the filter and keeps its active state, so source and destination
                    // never share a filter instance.
                    _propertyStore.SaveRemainingProperty(dest,
                        "Filter_" + src.GetType().Name,
                        src.Filters
                           .Where(it => it.Filter.IsMappable())
                           .Select( it => _mapper.Map<IFilterChainElement>(it))
                           .ToList());
                })
                .Action((src, dest) =>
                {
                    // Filters are read under the destination type's name, so only filters saved
                    // when a frame of this destination type was mapped away come back. A missing
                    // entry is treated as an empty sequence.
                    var filterElements =
                        (_propertyStore.GetRemainingProperty<IEnumerable<IFilterChainElement>>(dest, "Filter_" + dest.GetType().Name)) ?? Enumerable.Empty<IFilterChainElement>();

                    // The existing filter chain is replaced only when stored filters exist;
                    // otherwise the destination keeps its current filters.
                    if (filterElements.Any())
                    {
                        dest.ClearFilters();
                        dest.Add(filterElements);
                    }
                });


            _mapper
                .DefineMap<IMediaFrameVolProjection>()
                .Prop(i => i.CustomVolumeViewTransformation);

            CreateMediaFrameVolume3DModelMap();
            CreateMediaFrameVolumePanoramaModelMap();
            CreateMediaFrameVolumeSliceModelMap();
            CreateMediaFrameVolumeThickSliceModelMap();
            CreateMediaFrameVolumeSliceCurvedModelMap();
        }

        private void CreateMediaFrameVolumeSliceCurvedModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolSliceCurvedModel>(true);

            SetMappingWithViewReset<MediaFrameVolSliceCurvedModel, MediaFrameVolPanoramaModel>();
            SetMappingWithViewRetainment<MediaFrameVolSliceCurvedModel, MediaFrameVolSliceModel>();
            SetMappingWithViewReset<MediaFrameVolSliceCurvedModel, MediaFrameVolThickSliceModel>();
        }

        private void CreateMediaFrameVolumeThickSliceModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolThickSliceModel>(true);

            SetMappingWithViewReset<MediaFrameVolThickSliceModel, MediaFrameVolPanoramaModel>();
            SetMappingWithViewReset<MediaFrameVolThickSliceModel, MediaFrameVolSliceModel>();
            SetMappingWithViewReset<MediaFrameVolThickSliceModel, MediaFrameVolSliceCurvedModel>();
        }

        private void CreateMediaFrameVolumeSliceModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolSliceModel>(true);
            SetMappingWithViewReset<MediaFrameVolSliceModel, MediaFrameVolPanoramaModel>();
            SetMappingWithViewReset<MediaFrameVolSliceModel, MediaFrameVolThickSliceModel>();
            SetSliceToSliceMappingWithViewRetainment<MediaFrameVolSliceModel, MediaFrameVolSliceModel>();
            SetMappingWithViewRetainment<MediaFrameVolSliceModel, MediaFrameVolSliceCurvedModel>();
        }

        private void CreateMediaFrameVolumePanoramaModelMap()
        {
            SetMappingToMediaFrameVol3D<MediaFrameVolPanoramaModel>(false);

            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolSliceModel>();
            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolThickSliceModel>();
            SetMappingWithViewReset<MediaFrameVolPanoramaModel, MediaFrameVolSliceCurvedModel>();
        }

        private void CreateMediaFrameVolume3DModelMap()
        {
            // Slice, thick slice and curved slice carry the focus position from 3D; panorama does
            // not.
            SetMappingFromMediaFrame3D<MediaFrameVolSliceModel>(true);
            SetMappingFromMediaFrame3D<MediaFrameVolThickSliceModel>(true);
            SetMappingFromMediaFrame3D<MediaFrameVolSliceCurvedModel>(true);
            SetMappingFromMediaFrame3D<MediaFrameVolPanoramaModel>(false);


            // 3D to 3D keeps the full view state, including the transfer function.
            _mapper.DefineMap<MediaFrameVol3DModel, MediaFrameVol3DModel>()
                .Prop(
                    i => i.Rotation)
                .Prop(
                    i => i.Panning)
                .Prop(
                    i => i.Width)
                .Prop(
                    i => i.Height)
                .Prop(
                    i => i.Zoom)
                .Prop(
                    i => i.BoneValueShift)
                .Prop(
                    i => i.TransferFunction);
        }


        /// <summary>
        /// Used where the two views do not share a comparable view geometry: only Height carries
        /// over, and the destination view is then adapted to a bottom-left focus.
        /// </summary>
        private void SetMappingWithViewReset<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolProjection
            where TDest : class, IMediaFrameVolProjection
        {
            _mapper
                .DefineMap<TSrc, TDest>()
                .Prop(i => i.Height)
                .Action((src, dest) => {
                                dest.Adapt(FrameAdaptMode.SetWidthToFitRoiAR);
                            });
        }

        /// <summary>
        /// Used where the views share geometry: size, zoom and display focus carry over, so the
        /// visible area stays the same.
        /// </summary>
        private void SetMappingWithViewRetainment<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolProjection
            where TDest : class, IMediaFrameVolProjection
        {
            _mapper
                .DefineMap<TSrc, TDest>()
                .Prop(i => i.Width)
                .Prop(i => i.Height)
                .Prop(i => i.Zoom)
                .Action((s, t) => { t.SetDisplayFocus(s.DisplayFocus); });
        }


        /// <summary>
        /// Same as view retainment, but constrained to slice models, for mapping one slice frame to
        /// another.
        /// </summary>
        private void SetSliceToSliceMappingWithViewRetainment<TSrc, TDest>()
            where TSrc : class, IMediaFrameVolSliceModel
            where TDest : class, IMediaFrameVolSliceModel
        {
            _mapper
                .DefineMap<TSrc, TDest>()
                .Prop(i => i.Width)
                .Prop(i => i.Height)
                .Prop(i => i.Zoom)
                .Action((s, t) => { t.SetDisplayFocus(s.DisplayFocus); });
        }

        /// <summary>
        /// Sets up the mappings to map from arbitrary <see cref="IMediaFrameVolProjection"/> instances to 
        /// <see cref="MediaFrameVol3DModel"/> instances. The <paramref name="mapFocusPoint"/> parameters has to be 
        /// <c>true</c> if the horizontal and vertical position are to be mapped. In case when the mapped projection 
        /// frame doesn't have a meaningful focus point, e.g. for a panorama projection, the <paramref name="mapFocusPoint"/>
        /// have to be set to <c>false</c>.
        /// </summary>
        /// <param name="mapFocusPoint">If true the horizontal and the vertical position will be mapped.</param>
        private void SetMappingToMediaFrameVol3D<TSrc>(bool mapFocusPoint) where TSrc : class, IMediaFrameVolProjection
        {
            var classMap = _mapper
                .DefineMap<TSrc, MediaFrameVol3DModel>()
                .Prop(i => i.Width)
                .Prop(i => i.Height);
            // Panorama frames pass false because their focus point has no meaningful position in
            // the volume.
            if (mapFocusPoint)
            {
                classMap = classMap
                    .Action((s, t) => { t.SetPosition(s.FocusPoint.Position); });
            }

            classMap
                .Action((src, dest) =>
                {
                    // Rotation, bone value shift and mesh opacity cannot be held by the 2D views,
                    // so they come back here from what was saved when leaving the 3D view. If
                    // nothing was saved, these are whatever GetRemainingProperty returns for a
                    // missing key.
                    dest.Rotation = _propertyStore.GetRemainingProperty<Rotation>(dest, "Rotation");
                })
                .Action((src, dest) =>
                {
                    dest.BoneValueShift = _propertyStore.GetRemainingProperty<double>(dest, "BoneValueShift");
                })
                .Action((src, dest) =>
                {
                    dest.MeshOpacity = _propertyStore.GetRemainingProperty<double>(dest, "MeshOpacity");
                })
                .Action((src, dest) => { dest.Adapt(FrameAdaptMode.SetWidthToFitRoiAR); });
        }

        /// <summary>
        /// Sets up the mappings to map from <see cref="MediaFrameVol3DModel"/> instances to 
        /// instances of type <typeparamref name="TDest"/>. The <paramref name="mapFocusPoint"/> parameters has to be 
        /// <c>true</c> if the horizontal and vertical position are to be mapped. In case when the mapped projection 
        /// frame doesn't have a meaningful focus point, e.g. for a panorama projection, the <paramref name="mapFocusPoint"/>
        /// have to be set to <c>false</c>.
        /// </summary>
        /// <param name="mapFocusPoint">If true the horizontal and the vertical position will be mapped.</param>
        private void SetMappingFromMediaFrame3D<TDest>(bool mapFocusPoint) where TDest : class, IMediaFrameVolProjection
        {
            var classMap = _mapper
                .DefineMap<MediaFrameVol3DModel, TDest>()
                .Prop(src => src.Width)
                .Prop(src => src.Height);

            // Panorama frames pass false because their focus point has no meaningful position in
            // the volume.
            if (mapFocusPoint)
            {
                classMap = classMap
                    .Action((s, t) => { t.SetPosition(s.FocusPoint.Position); });
            }

            classMap
                .Action((src, dest) =>
                {
                    // Saves the 3D-only values against the destination so that mapping back to
                    // MediaFrameVol3DModel can restore them.
                    _propertyStore.SaveRemainingProperty(dest, "Rotation", src.Rotation);
                })
                .Action((src, dest) =>
                {
                    _propertyStore.SaveRemainingProperty(dest, "BoneValueShift", src.BoneValueShift);
                })
                .Action((src, dest) =>
                {
                    _propertyStore.SaveRemainingProperty(dest, "MeshOpacity", src.MeshOpacity);
                })
                .Action((src, dest) => { dest.Adapt(FrameAdaptMode.SetWidthToFitRoiAR); });
        }


        public void Map(IMediaFrameVolProjection mediaFrameModelSource, IMediaFrameVolProjection mediaFrameModelDest)
        {
            // Moves the stored-value key from the source frame to the destination before mapping,
            // so the store actions below can find values saved while the frame was in its previous
            // view. Without it, values kept aside would not come back on switching back.
            _propertyStore.TransferRemainingPropertyKey(mediaFrameModelSource, mediaFrameModelDest);
            try
            {
                _mapper.Map<IMediaFrameVolProjection, IMediaFrameVolProjection>(
                    mediaFrameModelSource,
                    mediaFrameModelDest
                    );
            }
            catch (Exception)
            {
                // A failed mapping is only written to the console; the destination may then be
                // partly updated.
                System.Console.WriteLine("Could not map <"+ mediaFrameModelSource.GetType() +"> to <"+ mediaFrameModelDest.GetType() +">");
            }
        }
        
        /// <summary>
        /// Drops all kept-aside values, so later switches back restore nothing from before.
        /// </summary>
        public void ClearStoredPropertyValues()
        {
            _propertyStore.RemoveAllRemainingProperties();
        }
    }
}

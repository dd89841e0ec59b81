/*
 * Models a perspective 3D view that shows a volume with either one surface mesh or the meshes of a
 * CAD/CAM case, and holds its rotation, transfer function, clipping plane, mesh opacity and bone
 * value shift. OnMediaRootChanged finds and loads the meshes below a new media root and wraps case
 * meshes in annotations. OnVolumeChanged sets up the transfer function, bone shift range and focus
 * region for a new volume. Extent joins cached, origin-centered cubes of each part, and
 * UpdateCamera and CalculateDisplayFocus derive the camera and focus ray from it. Four metadata
 * map versions and a copy map carry the viewing settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Math3D;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Visualization;
using Rect3D = System.Windows.Media.Media3D.Rect3D;
using Point3D = System.Windows.Media.Media3D.Point3D;
using SimpleRay3D = VelnoLin.Tools.Types.SimpleRay3D;
using Size3D = System.Windows.Media.Media3D.Size3D;
using Vector3D = System.Windows.Media.Media3D.Vector3D;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
	/// <summary>
	/// The base constructor gets a fresh BoxRoiFocusPoint, which the FocusPoint property exposes as
	/// IBoxRoiFocusPoint; each ROI change below stores the value that the focus point's Change
	/// methods return.
	/// </summary>
	[MediaFrameDtoTypeKey("MediaFrameVol3DModel")]
	public class MediaFrameVol3DModel : MediaFrameVolProjection, IMediaFrameVol3DModel
    {
        /// <summary>
        /// Single surface mesh used when the media root holds no CAD/CAM case; read and written
        /// under Lock, and changing it invalidates the face scan part of Extent.
        /// </summary>
        private IMeshModel _mesh;
        /// <summary>
        /// CAD/CAM case found below the media root; null when the root holds none or has been
        /// cleared.
        /// </summary>
        private ICadCamCaseModel _cadCamCaseModel;
        /// <summary>
        /// Annotation wrapper with one IMeshAnnotationModel per case mesh; CadCamMeshList reads
        /// through it.
        /// </summary>
        private IMeshesCaseAnnotationModel _cadCamMeshesCase;
        private double _meshOpacity;
        /// <summary>
        /// Kept inside _boneValueShiftRange by the BoneValueShift setter.
        /// </summary>
        private double _boneValueShift;
        private RangeWithDefault<double> _meshOpacityRange;
        private RangeWithDefault<double> _boneValueShiftRange;
        private Rotation _rotation;
        private ITransferFunctionModel _transferFunction;

        /// <summary>
        /// Clipping plane given by origin P and edge vectors U and V; holds its default value while
        /// no clipping interaction has set it.
        /// </summary>
        private OrientedRectangle _clippingPlane;
        /// <summary>
        /// Cached union of the three part extents below; the Extent getter rebuilds it only while
        /// at least one invalidation flag is set.
        /// </summary>
        private Rect3D _extent;
        private Rect3D _volumeExtent;
        private Rect3D _faceScanExtent;
        private Rect3D _cadCamCaseExtent;
        /// <summary>
        /// Each flag marks its part extent as stale; all start true, so the first Extent read
        /// computes every part that is present.
        /// </summary>
        private bool _volumeExtentInvalidated;
        private bool _faceScanExtentInvalidated;
        private bool _cadCamCaseExtentInvalidated;

        /// <summary>
        /// Set by the copy map action so that OnVolumeChanged keeps the copied transfer function.
        /// </summary>
        private bool _frameWasCopied = false;

        /// <summary>
        /// Opacities lie in [0;1], meshes start opaque; the bone value shift starts at 0 in the
        /// range that UpdateBoneReferenceValue uses without a reference value.
        /// </summary>
        public MediaFrameVol3DModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new BoxRoiFocusPoint())
        {
            _rotation = new Rotation(0, 0, 0);
            _extent = Rect3D.Empty;
            _volumeExtentInvalidated = true;
            _faceScanExtentInvalidated = true;
            _cadCamCaseExtentInvalidated = true;
            // The range is set before the value because the MeshOpacity setter clamps against it;
            // the range setter re-assigns the still-zero opacity, which stays 0, and the next line
            // then raises it to the default 1.0.
            MeshOpacityRange = RangeWithDefault.Of(0.0, 1.0, 1.0);
            MeshOpacity = MeshOpacityRange.DefaultValue;
            // Same order for the bone shift: 0 is re-clamped into [-2400;2400] and stays 0.
            // UpdateBoneReferenceValue later replaces this range once a volume arrives.
            BoneValueShiftRange = RangeWithDefault.Of(-2400.0, 2400.0, 0.0);

            // A copy keeps the source's viewing settings, and its transfer function is not built
            // anew when the volume arrives (see OnVolumeChanged).
            CopyMapper.DefineMap<MediaFrameVol3DModel>()
                .Prop(frame => frame.Rotation)
                .Prop(frame => frame.MeshOpacity)
                .Prop(frame => frame.BoneValueShift)
                .Prop(frame => frame.TransferFunction)
                .Prop(frame => frame.ClippingPlane)
                .Action((source, copy) => copy.FrameWasCopied = true);
        }

        /// <summary>
        /// Registers the four metadata map versions; each later version maps all properties of the
        /// one before it plus new ones.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
            DefineMapV2();
            DefineMapV3();
            DefineMapV4();
        }

        /// <summary>
        /// Version 2 stores Rotation directly, unlike version 1.
        /// </summary>
        private static void DefineMapV2()
        {
            // The model doesn't contain a mesh. The mesh is only a reference to the content of an STL file.
            MetaDataMapper.DefineMap<MediaFrameVol3DModel>(2, "VelnoLin.Business.Model.MediaFrame.MediaFrameVol3DModel").
                Prop(i => i.MeshOpacityRange).
                Prop(i => i.MeshOpacity).
                Prop(i => i.Rotation).
                Prop(i => i.BoneValueShiftRange).
                Prop(i => i.BoneValueShift);
        }

        /// <summary>
        /// Version 1 stored the rotation as a Vector3D; the converter turns its X, Y and Z into the
        /// three Rotation angles on reading, e.g. (10, 20, 30) becomes new Rotation(10, 20, 30).
        /// </summary>
        private static void DefineMapV1()
        {
            // The model doesn't contain a mesh. The mesh is only a reference to the content of an STL file.
            MetaDataMapper.DefineMap<MediaFrameVol3DModel>(1, "VelnoLin.Business.Model.MediaFrame.MediaFrameVol3DModel", true).
                Prop(i => i.MeshOpacityRange).
                Prop(i => i.MeshOpacity).
                Prop<Rotation, Vector3D>(i => i.Rotation, null, null, oldValue => new Rotation(oldValue.X, oldValue.Y, oldValue.Z)).
                Prop(i => i.BoneValueShiftRange).
                Prop(i => i.BoneValueShift);
        }

        /// <summary>
        /// Version 4 adds the clipping plane and the case mesh annotations; only annotations whose
        /// IsMappable returns true are mapped, and each stored annotation is handed to
        /// UpdateMeshAnnotations together with the frame.
        /// </summary>
        private static void DefineMapV4()
        {
            // The model doesn't contain a mesh. The mesh is only a reference to the content of an STL file.
            MetaDataMapper.DefineMap<MediaFrameVol3DModel>(4, "VelnoLin.Business.Model.MediaFrame.MediaFrameVol3DModel").
                Prop(i => i.MeshOpacityRange).
                Prop(i => i.MeshOpacity).
                Prop(i => i.Rotation).
                Prop(i => i.BoneValueShiftRange).
                Prop(i => i.BoneValueShift).
                Prop(i => i.TransferFunction).
                Prop(i => i.ClippingPlane).
                List<IMeshAnnotationModel, IMeshAnnotationModel>(i => i.CadCamMeshList, meshAnnotation => meshAnnotation.IsMappable(), UpdateMeshAnnotations);
        }

        /// <summary>
        /// Applies a stored annotation's color and visibility to this frame's annotation whose
        /// MeshModel.Guid equals the stored GUID. With no frame, no list or no match, the stored
        /// values are dropped. Texture is switched off on every match.
        /// </summary>
        private static void UpdateMeshAnnotations(object mediaFrameInstance, object meshAnnotation)
        {
            var curMeshAnnotation = (IMeshAnnotationModel)meshAnnotation;
            IMeshAnnotationModel existingMeshAnnotation = null;

            if (mediaFrameInstance != null)
            {
                var cadCamMeshList = ((MediaFrameVol3DModel)mediaFrameInstance).CadCamMeshList;

                if (cadCamMeshList != null)
                {
                    existingMeshAnnotation = cadCamMeshList
                        .FirstOrDefault(meshAnno => meshAnno.MeshModel.Guid.Equals(curMeshAnnotation.GUID));
                }
            }

            if (existingMeshAnnotation == null)
            {
                return;
            }

            existingMeshAnnotation.UseTexture = false;
            existingMeshAnnotation.MeshColor = curMeshAnnotation.MeshColor;
            existingMeshAnnotation.IsVisible = curMeshAnnotation.IsVisible;
        }

        /// <summary>
        /// Version 3 adds the transfer function to the version 2 properties.
        /// </summary>
        private static void DefineMapV3()
        {

            // The model doesn't contain a mesh. The mesh is only a reference to the content of an STL file.
            MetaDataMapper.DefineMap<MediaFrameVol3DModel>(3, "VelnoLin.Business.Model.MediaFrame.MediaFrameVol3DModel").
                Prop(i => i.MeshOpacityRange).
                Prop(i => i.MeshOpacity).
                Prop(i => i.Rotation).
                Prop(i => i.BoneValueShiftRange).
                Prop(i => i.BoneValueShift).
                Prop(i => i.TransferFunction);
        }

        /// <summary>
        /// Hides the base FocusPoint to expose the box ROI type; the getter yields null if the base
        /// holds a focus point of another type.
        /// </summary>
        public new IBoxRoiFocusPoint FocusPoint
        {
            get => base.FocusPoint as IBoxRoiFocusPoint;
            set => base.FocusPoint = value;
        }
        
        public OrientedRectangle ClippingPlane 
        {
            get => _clippingPlane;
            set => CompareSetRaiseProperty(ref _clippingPlane, value, () => ClippingPlane);
        }

        /// <summary>
        /// Always perspective; UpdateCamera builds the matching projection.
        /// </summary>
        public override VolumeProjectionType ProjectionType
        {
            get { return VolumeProjectionType.Perspective3D; }
        }

        public ITransferFunctionModel TransferFunction
        {
            get => _transferFunction;
            set => CompareSetRaiseProperty(ref _transferFunction, value, () => TransferFunction);
        }

        /// <summary>
        /// The face scan flag is set inside the lock together with the field, and the change event
        /// is raised only after the lock is released.
        /// </summary>
        public IMeshModel Mesh
        {
            get { lock (Lock) return _mesh; }
            set
            {
                lock (Lock)
                {
                    if (_mesh == value)
                    {
                        return;
                    }

                    _mesh = value;
                    _faceScanExtentInvalidated = true;
                }

                RaisePropertyChanged(nameof(Mesh));
            }
        }

        /// <summary>
        /// Values outside MeshOpacityRange are clamped before storing, e.g. 1.5 becomes 1.0 and
        /// -0.2 becomes 0.0.
        /// </summary>
        public double MeshOpacity
        {
            get { lock (Lock) return _meshOpacity; }
            set
            {
                var validOpacity = MeshOpacityRange.ClampValue((double)value);
                CompareSetRaiseProperty(ref _meshOpacity, validOpacity, () => MeshOpacity);
            }
        }

        public RangeWithDefault<double> MeshOpacityRange
        {
            get => _meshOpacityRange;
            // Re-assigning MeshOpacity to itself clamps the current opacity into the new range,
            // e.g. 0.8 becomes 0.5 when the range turns into [0;0.5].
            protected set
            {
                CompareSetRaiseProperty(ref _meshOpacityRange, value, () => MeshOpacityRange);
                MeshOpacity = MeshOpacity;
            }
        }

        /// <summary>
        /// Unlike Mesh, setting the case raises no invalidation flag; the case part of Extent is
        /// invalidated through CadCamMeshesCase instead.
        /// </summary>
        public ICadCamCaseModel CadCamCaseModel
        {
            get { lock (Lock) return _cadCamCaseModel; }
            set
            {
                lock (Lock)
                {
                    if (_cadCamCaseModel == value)
                    {
                        return;
                    }

                    _cadCamCaseModel = value;
                }

                RaisePropertyChanged(nameof(CadCamCaseModel));
            }
        }

        public IMeshesCaseAnnotationModel CadCamMeshesCase 
        {
            get => _cadCamMeshesCase;
            // Assigns without comparing, so every set raises the event and invalidates the case
            // extent.
            private set
            {
                _cadCamMeshesCase = value;
                RaisePropertyChanged(nameof(CadCamMeshesCase));
                _cadCamCaseExtentInvalidated = true;
            }
        }

        /// <summary>
        /// With no case annotation model a new empty list is returned on each read, so items added
        /// to it are not kept by the frame.
        /// </summary>
        public List<IMeshAnnotationModel> CadCamMeshList
        {
            get
            {
                if (CadCamMeshesCase != null)
                {
                    return CadCamMeshesCase.CadCamMeshes;
                }

                return new List<IMeshAnnotationModel>();
            }
        }

        public double BoneValueShift
        {
            get { lock (Lock) return _boneValueShift; }
            // Clamped against BoneValueShiftRange, e.g. 3000 becomes 2400 under the constructor
            // range.
            set
            {
                var validValue = BoneValueShiftRange.ClampValue((double)value);
                CompareSetRaiseProperty(ref _boneValueShift, validValue, () => BoneValueShift);
            }
        }

        public RangeWithDefault<double> BoneValueShiftRange
        {
            get => _boneValueShiftRange;
            // Re-clamps the current shift into the new range, e.g. a shift of 900 becomes 600 when
            // UpdateBoneReferenceValue sets [-600;600].
            protected set
            {
                CompareSetRaiseProperty(ref _boneValueShiftRange, value, () => BoneValueShiftRange);
                BoneValueShift = BoneValueShift;
            }
        }

        public Rotation Rotation
        {
            get { lock (Lock) return _rotation; }
            // The event is raised and the camera rebuilt on every assignment, even when the value
            // equals the stored one.
            set
            {
                lock (Lock)
                {
                    if (!value.Equals(_rotation))
                    {
                        _rotation = value;
                    }
                }

                RaisePropertyChanged(nameof(Rotation));

                UpdateCameraInternal();
            }
        }

        /// <summary>
        /// Written only by the copy map action and MarkAsCopied; read by OnVolumeChanged.
        /// </summary>
        public bool FrameWasCopied
        {
            get => _frameWasCopied;
            private set => _frameWasCopied = value;
        }

        /// <summary>
        /// Each part is a cube centered on the origin, so their union is simply the largest of
        /// them. A part is recomputed only when its own flag is set, while the union is rebuilt
        /// whenever any flag is set.
        /// </summary>
        protected override System.Windows.Media.Media3D.Rect3D Extent
        {
            get
            {
                if (_volumeExtentInvalidated || _faceScanExtentInvalidated ||
                    _cadCamCaseExtentInvalidated)
                {
                    // A zero-size box at the origin is the starting point; since every part is
                    // centered on the origin, including it changes nothing.
                    _extent = new Rect3D();

                    if (Volume != null)
                    {
                        if (_volumeExtentInvalidated)
                        {
                            // Physical size per axis, e.g. 400 voxels of size 0.2 give 80 along X.
                            double volumeSizeX = Volume.VoxelSizeX * Volume.VoxelCountX;
                            double volumeSizeY = Volume.VoxelSizeY * Volume.VoxelCountY;
                            double volumeSizeZ = Volume.VoxelSizeZ * Volume.VoxelCountZ;
                            _volumeExtent = GetUniformExtentForMaximumDimension(volumeSizeX, volumeSizeY, volumeSizeZ);
                            _volumeExtentInvalidated = false;
                        }

                        _extent.Union(_volumeExtent);
                    }

                    if (Mesh != null)
                    {
                        if (_faceScanExtentInvalidated)
                        {
                            _faceScanExtent = GetUniformExtentForMaximumDimension(Mesh.Extent);
                            _faceScanExtentInvalidated = false;
                        }

                        _extent.Union(_faceScanExtent);
                    }

                    // Without a case the getter returns here and _cadCamCaseExtentInvalidated
                    // stays set, so each later read rebuilds the union from the cached volume and
                    // mesh parts.
                    if (CadCamCaseModel == null)
                    {
                        return _extent;
                    }

                    if (_cadCamCaseExtentInvalidated)
                    {
                        _cadCamCaseExtent = new Rect3D();

                        // The loaded case annotations are used when present; otherwise the meshes
                        // are read straight from the case model.
                        if (CadCamMeshList != null && CadCamMeshList.Any())
                        {
                            foreach (var meshAnnotation in CadCamMeshList)
                            {
                                _cadCamCaseExtent.Union(GetUniformExtentForMaximumDimension(meshAnnotation.MeshModel.Extent));
                            }
                        }
                        else
                        {
                            var allMeshesInCase = TryRetrieveMeshesFromCadCamCase(CadCamCaseModel).ToList();

                            foreach (var mesh in allMeshesInCase)
                            {
                                _cadCamCaseExtent.Union(GetUniformExtentForMaximumDimension(mesh.Extent));
                            }
                        }

                        _cadCamCaseExtentInvalidated = false;
                    }

                    _extent.Union(_cadCamCaseExtent);
                }

                return _extent;
            }
        }

        /// <summary>
        /// Uses only the box's sizes; its position is ignored because the result is re-centered on
        /// the origin.
        /// </summary>
        private static Rect3D GetUniformExtentForMaximumDimension(Rect3D nonUniformExtent)
        {
            return GetUniformExtentForMaximumDimension(nonUniformExtent.SizeX, nonUniformExtent.SizeY, nonUniformExtent.SizeZ);
        }

        /// <summary>
        /// Builds a cube centered on the origin whose edge is the largest size, e.g. sizes 80, 60
        /// and 40 give a cube from (-40,-40,-40) with edge 80.
        /// </summary>
        private static Rect3D GetUniformExtentForMaximumDimension(double sizeX, double sizeY, double sizeZ)
        {
            var largestDimension = System.Math.Max(sizeX, System.Math.Max(sizeY, sizeZ));

            return new Rect3D(
                -largestDimension / 2,
                -largestDimension / 2,
                -largestDimension / 2,
                largestDimension,
                largestDimension,
                largestDimension);
        }

        /// <summary>
        /// A media root is accepted if the base accepts it, or if a CAD/CAM case or a surface mesh
        /// lies below its root node.
        /// </summary>
        public override bool Accepts(IMediaBaseModel media)
        {
            lock (Lock)
            {
                return base.Accepts(media) ||
                       TryRetrieveCadCamCaseFromMediaRoot(media) != null ||
                       TryRetrieveMeshFromMediaRoot(media) != null;
            }
        }

        /// <summary>
        /// Summary containers for CAD/CAM cases and surfaces are accepted besides what the base
        /// accepts.
        /// </summary>
        public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer)
        {
            return base.Accepts(mediaSummaryContainer)
                   || mediaSummaryContainer is ICadCamCaseContainer
                   || mediaSummaryContainer is ISurfaceContainer;
        }

        /// <summary>
        /// Roots this frame won't take cost nothing; otherwise the base tokens are extended with
        /// the volume's display cost and the load and display cost of each mesh that
        /// OnMediaRootChanged would load for this root.
        /// </summary>
        public override IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
        {
            if (!Accepts(media))
            {
                return Enumerable.Empty<MemCostToken>();
            }

            var volume = RetrieveVolumeFromMediaRoot(media);

            var memCostTokens = base.CalcSetMediaRootMemCost(media);

            if (volume != null)
            {
                // The volume's display cost is capped at 16777216; a volume whose
                // CalculatedMemorySize is larger is counted as 16777216.
                memCostTokens = memCostTokens.Append(new DisplayMediaMemCostToken(media, Math.Min(16777216ul, volume.CalculatedMemorySize), 0));
            }

            // For a root without a case this is an empty list, because
            // TryRetrieveMeshesFromCadCamCase returns an empty list for null.
            var meshes = TryRetrieveCadCamCaseMeshesFromMediaRoot(media);

            // Mirrors OnMediaRootChanged: a case takes precedence over the single surface mesh
            // path.
            if (TryRetrieveCadCamCaseFromMediaRoot(media) != null)
            {
                foreach (var mesh in meshes)
                {
                    memCostTokens = memCostTokens.Concat(mesh.CalcLoadMemCost());
                    memCostTokens = memCostTokens.Append(new DisplayMediaMemCostToken(mesh, mesh.CalculatedMemorySize, 0));
                }
            }
            else
            {
                var mesh = TryRetrieveMeshFromMediaRoot(media);

                if (mesh != null)
                {
                    memCostTokens = memCostTokens.Concat(mesh.CalcLoadMemCost());
                    memCostTokens = memCostTokens.Append(new DisplayMediaMemCostToken(mesh, mesh.CalculatedMemorySize, 0));
                }
            }

            return memCostTokens;
        }

        /// <summary>
        /// Only rectangle, freehand, panorama curve and 3D orientation selector annotations can be
        /// added.
        /// </summary>
        public override bool CanAddAnnotation(IAnnotationModel annotationModel)
        {
            return annotationModel is IRectangleAnnotationModel ||
                   annotationModel is IFreeHandAnnotationModel ||
                   annotationModel is IPanoramaCurveAnnotationModel ||
                   annotationModel is IOrientationSelector3DAnnotationModel;
        }

        /// <summary>
        /// Rotation3DInteraction is handled for any root; a CAD/CAM case root adds the STL editor
        /// instead of the clipping, grayscale and transfer function interactions.
        /// </summary>
        public override bool CanHandleInteraction(IInteraction interaction)
        {
            var canHandleInteraction = base.CanHandleInteraction(interaction) ||
                                       interaction is Rotation3DInteraction;

            if (MediaRoot is ICadCamCaseModel)
            {
                return canHandleInteraction || interaction is STLEditorInteraction;
            }

            return canHandleInteraction || 
                   interaction is Clipping3DInteraction ||
                   interaction is GrayscaleInteraction ||
                   interaction is TransferFunctionInteraction;
        }

        public override bool CanAdd(IEnumerable<IFenterixViewFilter> items)
        {
            return false; // MediaFrameVol3DModel don't support adding of Filters
        }

        /// <summary>
        /// Cropping is applied only when the helper reports that an adjustment is needed; the frame
        /// state is then replaced as a whole by the cropped one.
        /// </summary>
        public override void Crop(double left, double top, double right, double bottom)
        {
            if (AdaptationHelper.IsCroppingAdjustmentNecessary(left, top, right, bottom))
            {
                var result = AdaptationHelper.CropWithoutPanningAdjustment(GetFrameState(), TryGetVisualizationInfo(), left, top, right, bottom, true);

                SetFrameState(result);
            }
        }

        /// <summary>
        /// Handlers are removed before base closing; _propertyChangedListener also holds the
        /// grayscale listener attached in OnVolumeChanged.
        /// </summary>
        public override void OnClosing()
        {
            foreach (var meshAnnotation in CadCamMeshList)
            {
                meshAnnotation.RemoveEventHandler(OnMeshAnnotationPropertyChanged);
            }

            _propertyChangedListener.DetachAll();

            base.OnClosing();
        }

        /// <summary>
        /// ChangeRoiPosition returns the focus point to store; the assignment goes through the base
        /// FocusPoint setter.
        /// </summary>
        public void SetRoiPosition(Point3D roiPosition)
        {
            FocusPoint = FocusPoint.ChangeRoiPosition(roiPosition);
        }

        /// <summary>
        /// Turns the focus direction into angles relative to the +Y view axis: each cross product
        /// component goes through arcsine into degrees. E.g. direction (1,0,0) gives cross product
        /// (0,0,1) and Rotation(0,0,90); a direction along +Y gives (0,0,0). For a unit direction
        /// the components stay within [-1;1].
        /// </summary>
        public override void SetDisplayFocus(SimpleRay3D displayFocus)
        {
            var viewDirection = new Vector3D(0, 1, 0);

            var rotationAxis = Vector3D.CrossProduct(displayFocus.Direction, viewDirection);

            Rotation = new Rotation(((Math.Asin(rotationAxis.X)).ToDegrees()),
                (Math.Asin(rotationAxis.Y)).ToDegrees(), (Math.Asin(rotationAxis.Z)).ToDegrees());
        }

        /// <summary>
        /// After a restore, the transfer function's control points are re-derived with the volume's
        /// current bone shift, and the bone range follows the volume's bone reference value.
        /// </summary>
        public override void OnRestoreCompleted()
        {
            base.OnRestoreCompleted();

            if (Volume != null)
            {
                UpdateTransferfunction();
                UpdateBoneReferenceValue(Volume.EffectiveGrayscaleAdjustment.BoneReferenceValue);
            }
        }

        protected override void UpdateCamera(double zoom, Vector panning, double resolution, Size viewportSize, 
            out Matrix3D viewMatrix, out Matrix3D projectionMatrix)
        {
            var diameter = Extent.InnerRadius();

            // The distance makes the extent fill an 8.5 degree half-angle at zoom 1, so fovy =
            // 2*atan(diameter/distance) = 17 degrees; maxzoom = 1/tan(8.5°) - 1, about 5.69,
            // whatever the extent size.
            var distance = diameter / Math.Tan(8.5 .ToRadians());
            var maxzoom = distance / diameter - 1;

            if (zoom > maxzoom)
            {
                zoom = maxzoom;
            }

            // Higher zoom narrows the angle, e.g. zoom 2 gives 2*atan(tan(8.5°)/2), about 8.6
            // degrees.
            var fovy = Math.Atan(diameter / zoom / distance) * 2;

            var lookAxis = new Vector3D(0, 0, 1);
            var upAxis = new Vector3D(0, 1, 0);

            var center = new Point3D();
            // Camera position is (0, -distance, 0), on the negative up axis.
            var pos = center - upAxis * distance;

            // Near and far planes are 0.1 and 10000 in scene units.
            projectionMatrix = MatrixHelpers.CreatePerspectiveProjectionMatrix((int)viewportSize.Width, (int)viewportSize.Height, 
                fovy, 0.1, 10000, new Vector());

            var lookTransform = new Transform3DGroup();

            // Transform3DGroup applies its children in order: rotation about Z by Rotation.Z, then
            // about Y by V, then about X by U, then the pan added below.
            lookTransform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), Rotation.Z)));
            lookTransform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), Rotation.V)));
            lookTransform.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), Rotation.U)));

            // look × up gives (-1,0,0) here, so a positive panning.X moves along -X and a positive
            // panning.Y along -Z.
            var panningSpaceRight = Vector3D.CrossProduct(lookAxis, upAxis);
            panningSpaceRight.Normalize();

            var pan =
                panningSpaceRight * panning.X -
                lookAxis * panning.Y;

            lookTransform.Children.Add(new TranslateTransform3D(pan));

            // The inverted ROI transform is applied before the rotations and the pan, so the scene
            // is first taken into the ROI's own frame; Append multiplies it on the right by the
            // look transform.
            var transformation = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
            transformation.Invert();
            transformation.Append(lookTransform.Value);

            viewMatrix = transformation * MatrixHelpers.CreateViewMatrix(
                new Vector3D(pos.X, pos.Y, pos.Z),
                upAxis, lookAxis);
        }

        /// <summary>
        /// A null volume is ignored: the volume extent flag, the listener and the transfer function
        /// stay as they are.
        /// </summary>
        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            if (newVolume == null)
            {
                return;
            }

            _volumeExtentInvalidated = true;

            _propertyChangedListener.Attach(Volume, volumeModel => volumeModel.EffectiveGrayscaleAdjustment, OnUpdateVolumeGrayScaleAdjustment);

            // A restored or copied frame keeps its transfer function; only a fresh frame gets one
            // from TransferFunctionFactory, and UpdateTransferfunction below needs it to be
            // non-null.
            if (!(IsRestoreApplied || FrameWasCopied))
            {
                InitializeTransferFunction();
            }

            UpdateTransferfunction();
            UpdateBoneReferenceValue(newVolume.EffectiveGrayscaleAdjustment.BoneReferenceValue);

            // The box ROI is re-aimed at the volume's extent and patient pose.
            FocusPoint = FocusPoint.ChangeRegionOfInterest(newVolume.Extent, newVolume.PatientPoseRelativeToDevice);
        }

        /// <summary>
        /// Runs under Lock. A null root clears the mesh and the case and detaches annotation
        /// handlers; otherwise a CAD/CAM case is preferred over a single surface mesh.
        /// </summary>
        protected override void OnMediaRootChanged(IMediaBaseModel old, IMediaBaseModel newValue)
        {
            lock (Lock)
            {
                base.OnMediaRootChanged(old, newValue);

                if (MediaRoot == null)
                {
                    Mesh = null;
                    CadCamCaseModel = null;

                    if (CadCamMeshList != null)
                    {
                        foreach (var meshAnnotation in CadCamMeshList)
                        {
                            meshAnnotation.RemoveEventHandler(OnMeshAnnotationPropertyChanged);
                        }
                    }

                    // The field is cleared directly, so no CadCamMeshesCase event is raised and
                    // the case extent flag is not set here.
                    _cadCamMeshesCase = null;
                    return;
                }

                Logger.Debug("Entering OnMediaRootChanged: Media Type is " + MediaRoot.MediaDescriptor.Category);

                try
                {
                    var cadCamCase = TryRetrieveCadCamCaseFromMediaRoot(MediaRoot);

                    if (cadCamCase != null)
                    {
                        CadCamCaseModel = cadCamCase;
                        // Metadata is refreshed before the case transformation is read for the
                        // annotation case.
                        CadCamCaseModel.RefreshMetadata();

                        var meshesCase = new MeshesCaseAnnotationModel(CadCamCaseModel.Transformation);

                        var meshes = TryRetrieveMeshesFromCadCamCase(CadCamCaseModel);
                        // Annotations are numbered from 1 in the order in which the case's
                        // surfaces are found.
                        var i = 1;

                        foreach (var mesh in meshes)
                        {
                            mesh.RefreshMetadata();
                            // Each mesh is loaded now; the assertion checks that Load left it
                            // loaded before its annotation is built.
                            mesh.Load();

                            Assertion.IsTrue(mesh.IsLoaded, "Media object must be loaded.");

                            var meshName = mesh.Name;
                            // Meshes without a name are labeled "unspecified".
                            if (meshName.IsNullOrEmpty())
                            {
                                meshName = "unspecified";
                            }

                            var meshAnnotation = new MeshAnnotationModel(
                                mesh,
                                meshName,
                                i);

                            // The handler is removed again in OnClosing or when the root is
                            // cleared.
                            meshAnnotation.AddEventHandler(OnMeshAnnotationPropertyChanged);

                            // Normals follow the case-wide flag.
                            meshAnnotation.FlipNormal = CadCamCaseModel.MeshNormalsFlipped;

                            meshesCase.AddCadCamMesh(meshAnnotation);

                            i++;
                        }

                        // Assigned only after all meshes are added, so the setter's invalidation
                        // covers the complete list.
                        CadCamMeshesCase = meshesCase;
                        CadCamMeshesCase.AssociateWith(this);
                    }
                    else
                    {
                        // No case: the first surface below the root supplies the mesh, and Mesh
                        // becomes null if there is none.
                        var mesh = TryRetrieveMeshFromMediaRoot(MediaRoot);

                        if (mesh != null)
                        {
                            mesh.Load();

                            Assertion.IsTrue(mesh.IsLoaded, "Media object must be loaded.");
                        }

                        Mesh = mesh;
                    }
                }
                catch (Exception ex)
                {
                    // A failure while reading leaves Mesh null and logs the root's GUID and
                    // category; the exception is passed to WrapToFenterixException together with a
                    // read exception carrying the same details.
                    Mesh = null;
                    var mediaRootType = MediaRoot.MediaDescriptor.Category;
                    var errorMessage = string.Format("Problem reading model data for category {0} with GUID {1}", mediaRootType, MediaRoot.Guid);

                    Logger.Error("Could not load media " + MediaRoot + " GUID: " + MediaRoot.Guid + ", Type: " + mediaRootType);

                    ex.WrapToFenterixException(new FenterixReadException(errorMessage, ex));
                }

                // A mesh shown without a volume is made fully opaque; the ROI is then fitted to
                // the combined Extent, using the volume's pose, or null when there is no volume.
                if (Mesh != null)
                {
                    if (Volume == null)
                    {
                        MeshOpacity = 1.0;
                    }

                    FocusPoint = FocusPoint.ChangeRegionOfInterest(Extent, Volume?.PatientPoseRelativeToDevice);
                }
            }
        }

        /// <summary>
        /// Leaving clipping resets the plane to its default; entering view-aligned clipping places
        /// a plane through the origin that is aligned with the current view.
        /// </summary>
        protected override void InteractionChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
            base.InteractionChanged(oldInteraction, newInteraction);

            if (oldInteraction is Clipping3DInteraction)
            {
                ClippingPlane = default(OrientedRectangle);
            }

            if (newInteraction is Clipping3DViewAlignedInteraction)
            {
                var currentView = Camera;
                var viewMatrix = currentView.ViewTransform;
                // Inverting the view transform maps view-space directions back to scene space.
                viewMatrix.Invert();

                // V becomes the view's (0,1,0) axis and U the view's (-1,0,0) axis, both expressed
                // in scene space.
                var insertedPlaneDirection = viewMatrix.Transform(new Vector3D(0, 1, 0));
                var insertedPlanePosition = viewMatrix.Transform(new Vector3D(-1, 0, 0));

                ClippingPlane = new OrientedRectangle
                {
                    P = new Point3D(),
                    U = insertedPlanePosition,
                    V = insertedPlaneDirection
                };
            } 

            // Grayscale and transfer function interactions get the wide [-2400;2400] range back,
            // replacing the one derived from the bone reference value; the range setter re-clamps
            // BoneValueShift.
            if (newInteraction is GrayscaleInteraction || newInteraction is TransferFunctionInteraction)
            {
                BoneValueShiftRange = RangeWithDefault.Of(-2400.0, 2400.0, 0.0);
            }
        }

        /// <summary>
        /// Casts a ray through the center of the content area and returns the first reported hit
        /// with the axis-aligned Extent box, plus the normalized ray direction; e.g. for a cube of
        /// edge 80, rectMin is (-40,-40,-40) and rectMax (40,40,40).
        /// </summary>
        protected override SimpleRay3D CalculateDisplayFocus()
        {
            var viewSize = ContentSize;
            var point = new Point(viewSize.Width / 2, viewSize.Height / 2);
            var ray = GetRayFromFramebufferPixel(point);

            var intersections = new List<double>();

            var rectPosition = Extent.Location;
            var rectMin = rectPosition;
            var rectMax = new Point3D(rectPosition.X + Extent.Size.X, rectPosition.Y + Extent.Size.Y, rectPosition.Z + Extent.Size.Z);

            if (Intersectiond.RayAABox(ray, rectMin, rectMax, intersections) > 0)
            {
                var intersectionPoint = ray.Start + intersections[0] * ray.Direction;
                var normalizedRayDirection = ray.Direction;
                normalizedRayDirection.Normalize();

                return new SimpleRay3D(intersectionPoint, normalizedRayDirection);
            }

            // A miss yields a ray whose point and direction are all NaN.
            return new SimpleRay3D(new Point3D(double.NaN, double.NaN, double.NaN), new Vector3D(double.NaN, double.NaN, double.NaN));
        }

        /// <summary>
        /// Attempts to retrieve a mesh from a MediaRoot. The media type of interest is surface.
        /// </summary>
        /// <param name="root">The MediaRoot of interest which holds the potential surface media type.</param>
        /// <returns>The mesh of the surface media with the MediaRoot.</returns>
        private static IMeshModel TryRetrieveMeshFromMediaRoot(object root)
        {
            // The cast throws if root is not an IMediaBaseModel. Only the first surface in the
            // subtree, root included, is looked at.
            var rootAsMediaRoot = (IMediaBaseModel)root;
            var surfaceMediaType = rootAsMediaRoot.RootNode.GetSelfAndAllChildrenModels().OfType<ISurfaceModel>().FirstOrDefault();

            if (surfaceMediaType != null)
            {
                // SingleOrDefault throws InvalidOperationException when that surface has more than
                // one mesh child.
                return surfaceMediaType.ChildNodes.OfType<IMeshModel>().SingleOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Attempts to retrieve the contained CADCAM case from a MediaRoot.
        /// </summary>
        /// <param name="root">The root of interest which holds the potential CADCAM media type.</param>
        /// <returns>The CADCAM case found below the root node.</returns>
        private static ICadCamCaseModel TryRetrieveCadCamCaseFromMediaRoot(object root)
        {
            // Searches the root node and all its descendants; the first case found is returned.
            return ((IMediaBaseModel)root)
                .RootNode
                .GetSelfAndAllChildrenModels()
                .OfType<ICadCamCaseModel>()
                .FirstOrDefault();
        }

        /// <summary>
        /// Attempts to retrieve the contained meshes of the given CADCAM case.
        /// </summary>
        /// <param name="cadCamCase">The CADCAM case of interest.</param>
        /// <returns>The composition of meshes of the CADCAM case.</returns>
        private static IEnumerable<IMeshModel> TryRetrieveMeshesFromCadCamCase(object cadCamCase)
        {
            // A null case yields an empty list. Each surface in the case subtree adds only its
            // first mesh child, and surfaces without meshes add nothing. Because the result is a
            // list, callers can enumerate it more than once.
            var allMeshesInCase = new List<IMeshModel>();

            if (cadCamCase != null)
            {
                foreach (var surfaceModel in ((IMediaBaseModel)cadCamCase)
                             .GetSelfAndAllChildrenModels()
                             .OfType<ISurfaceModel>())
                {
                    var meshList = surfaceModel.ChildNodes.OfType<IMeshModel>().ToList();

                    if (meshList.Any())
                    {
                        allMeshesInCase.Add(meshList.First());
                    }
                }
            }

            return allMeshesInCase;
        }

        /// <summary>
        /// Empty when the root holds no case.
        /// </summary>
        private static IEnumerable<IMeshModel> TryRetrieveCadCamCaseMeshesFromMediaRoot(object root)
        {
            return TryRetrieveMeshesFromCadCamCase(TryRetrieveCadCamCaseFromMediaRoot(root));
        }

        /// <summary>
        /// Copies the color and visibility of each source annotation onto the target annotation
        /// with the same mesh GUID, through UpdateMeshAnnotations.
        /// </summary>
        private void MapCadCamCaseParameters(MediaFrameVol3DModel sourceMediaFrame, MediaFrameVol3DModel targetMediaFrame)
        {
            if (sourceMediaFrame.CadCamMeshList?.Count > 0)
            {
                foreach (var meshAnnotation in sourceMediaFrame.CadCamMeshList)
                {
                    UpdateMeshAnnotations(targetMediaFrame, meshAnnotation);
                }
            }
        }

        /// <summary>
        /// Replaces the current transfer function with a new one built for the current Volume.
        /// </summary>
        private void InitializeTransferFunction()
        {
            TransferFunction = TransferFunctionFactory.Create(Volume);
        }

        /// <summary>
        /// Attached to the volume's EffectiveGrayscaleAdjustment in OnVolumeChanged. Outside a
        /// grayscale interaction the bone shift is reset to 0 after the range is rebuilt.
        /// </summary>
        private void OnUpdateVolumeGrayScaleAdjustment()
        {
            UpdateTransferfunction();

            UpdateBoneReferenceValue(Volume.EffectiveGrayscaleAdjustment.BoneReferenceValue);

            if (((IInteractionHost)this).Interaction is GrayscaleInteraction == false)
            {
                BoneValueShift = 0;
            }
        }

        /// <summary>
        /// Only changes that the annotation reports as session-relevant are forwarded, as a change
        /// of CadCamMeshList.
        /// </summary>
        private void OnMeshAnnotationPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            var meshAnnotation = sender as IMeshAnnotationModel;
            if (meshAnnotation != null)
            {
                // if a relevant mesh annotation property is changed, the mesh annotation list raises a general change event
                if (meshAnnotation.IsRelevantPropertyForSession(eventArgs.PropertyName))
                {
                    RaisePropertyChanged(nameof(CadCamMeshList));
                }
            }
        }

        /// <summary>
        /// Requires Volume and TransferFunction to be set. During a grayscale interaction the
        /// function is first rebuilt from the factory. Then each control point's value plus its
        /// CurrentValueOffset is copied, with its color, into a new control point carrying the
        /// factor, and a new TransferFunctionModel with the same title replaces the old one.
        /// </summary>
        private void UpdateTransferfunction()
        {
            if (((IInteractionHost)this).Interaction is GrayscaleInteraction)
            {
                InitializeTransferFunction();
            }

            var factor = Volume.EffectiveGrayscaleAdjustment.BoneShiftValue / 4096;
            var offsetSumList = new List<IControlPointModel>();

            foreach (var controlPoint in TransferFunction.ControlPoints)
            {
                var curControlPoint = new ControlPointModel(controlPoint.Value +
                                                            controlPoint.CurrentValueOffset,
                    controlPoint.Color, factor);

                offsetSumList.Add(curControlPoint);
            }

            TransferFunction =
                new TransferFunctionModel(TransferFunction.Title, offsetSumList);
        }

        /// <summary>
        /// The range is symmetric around 0, with half the reference value on each side, e.g. 1200
        /// gives [-600;600] with default 0.
        /// </summary>
        private void UpdateBoneReferenceValue(double boneReferenceValue)
        {
            var maximumValueShift = boneReferenceValue * 0.5;
            BoneValueShiftRange = RangeWithDefault.Of(-maximumValueShift, maximumValueShift, 0);
        }

        /// <summary>
        /// Unprojects the pixel at depths 0 and 1 to get the ray's start and end points.
        /// </summary>
        private Ray GetRayFromFramebufferPixel(Point point)
        {
            var edgeStart = ContentToProjection(new Point3D(point.X, point.Y, 0));
            var edgeEnd = ContentToProjection(new Point3D(point.X, point.Y, 1));

            var ray = new Ray();
            ray.Start = edgeStart;
            ray.End = edgeEnd;

            return ray;
        }

        /// <summary>
        /// Sets the copy flag on the target and gives it the source's transfer function object when
        /// the two differ.
        /// </summary>
        private void MarkAsCopied(MediaFrameVol3DModel sourceMediaFrame, MediaFrameVol3DModel targetMediaFrame)
        {
            targetMediaFrame.FrameWasCopied = true;

            if (targetMediaFrame.TransferFunction != sourceMediaFrame.TransferFunction)
            {
                targetMediaFrame.TransferFunction = sourceMediaFrame.TransferFunction;
            }
        }
    }
}

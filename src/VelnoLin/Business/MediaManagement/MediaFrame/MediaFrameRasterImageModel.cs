/*
 * Presents one raster image as a display frame. Assigning a media root runs OnMediaRootChanged,
 * which takes the image's default source, wraps it in a RotatedRasterImageSource through
 * UpdateImageSource and SetImageSource, then sets up the focus region, content size, length unit
 * and LUT from it. A weak PropertyChanged subscription on the source's parent model forwards
 * Rotation and Mirroring changes, and the handler keeps width, height, panning, zoom and the
 * accommodated snapshots in step with them. Rotate and mirror commands write to the parent model
 * and publish aggregator events. The class also decides which annotations, interactions and view
 * filters are allowed, estimates memory cost, and maps DataFilter and FrameRotation for
 * persistence; _imageSource is read and swapped under Lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaFrameEvents;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;

namespace VelnoLin.Business.MediaManagement.MediaFrame;

[MediaFrameDtoTypeKey("MediaFrameRasterImageModel")]
public partial class MediaFrameRasterImageModel :
	MediaFrameBase,
	IMediaFrameRasterImageModel,
	IAnnotationHost,                // Collection of annotations as one model property
	IInteractionHost,
	IFilterHost,
	IFilterInitialize,
	IRotatable,                     // Interface for rotation functions: rotate, accommodate rotation and rotated image source
	IMirrorable                     // Interface for accommodate mirrorring functions: mirror, accommodate mirroring and mirrored image source
{
	#region @et Section

	/// <summary>
	/// Key shared by both map versions, and also the key under which the DataFilter value is stored
	/// inside each map.
	/// </summary>
	private const string FrameMapKey = "VelnoLin.Business.Model.MediaFrame.MediaFrameRasterImageModel";

	/// <summary>
	/// Weak subscription to the image source's parent model, so that model does not keep this frame
	/// alive; it calls OnRasterImagePropertyChanged and uses UnregisterPropertyChangedHandler to
	/// detach.
	/// </summary>
	private readonly WeakEventHandler<MediaFrameRasterImageModel, PropertyChangedEventArgs> _propertyChangedHandler;

	private readonly IFenterixEventAggregator _eventAggregator;

	/// <summary>
	/// Accommodate flags enable view compensation; the matching nullable fields hold the last value
	/// compensated for and are null while the flag is off.
	/// </summary>
	private bool _accommodateRotation;
	private double? _accommodatedRotation;
	private bool _accommodateMirroring;
	private AxisAligned2DMirroring? _accommodatedMirroring;
	private RotatedRasterImageSource _imageSource;

	#endregion

	public MediaFrameRasterImageModel(MediaFrameBaseDIArgs diArgs)
		: base(diArgs, new BoxRoiFocusPoint())
	{
		_eventAggregator = diArgs.EventAggregator;
		// The handler is created once here and reattached by SetImageSource each time the image
		// source changes.
		_propertyChangedHandler = WeakEventHandler<MediaFrameRasterImageModel, PropertyChangedEventArgs>.Create(OnRasterImagePropertyChanged, UnregisterPropertyChangedHandler);
	}

	#region @pr Section

	/// <inheritdoc cref="IMediaFrameRasterImageModel.Rotation" />
	public double Rotation => _imageSource?.ParentModel.Rotation ?? 0;

	/// <inheritdoc cref="IMediaFrameRasterImageModel.AccomodateRotation" />
	public bool AccomodateRotation
	{
		get => _accommodateRotation;
		set
		{
			if (_accommodateRotation == value)
				return;

			// The change is announced before the snapshot is taken: turning the flag on records
			// the current Rotation as the baseline, and turning it off clears the baseline to
			// null.
			_accommodateRotation = value;
			RaisePropertyChanged(nameof(AccomodateRotation));
			if (_accommodateRotation) AccomodatedRotation = Rotation;
			else AccomodatedRotation = null;
		}
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.AccomodatedRotation" />
	public double? AccomodatedRotation
	{
		get => _accommodatedRotation;
		private set
		{
			// only update and raise if its different
			if ((!value.HasValue && !_accommodatedRotation.HasValue) ||
				(value.HasValue && _accommodatedRotation.HasValue && value.Value.AlmostEqual(_accommodatedRotation.Value)))
			{
				return;
			}

			_accommodatedRotation = value;
			RaisePropertyChanged(nameof(AccomodatedRotation));
		}
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.Mirroring" />
	public AxisAligned2DMirroring Mirroring => _imageSource?.ParentModel.Mirroring ?? default;

	/// <inheritdoc cref="IMediaFrameRasterImageModel.AccommodateMirroring" />
	public bool AccommodateMirroring
	{
		get => _accommodateMirroring;
		set
		{
			if (_accommodateMirroring == value)
				return;

			_accommodateMirroring = value;
			RaisePropertyChanged(nameof(AccommodateMirroring));
			if (_accommodateMirroring) AccommodatedMirroring = Mirroring;
			else AccommodatedMirroring = null;
		}
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.AccommodatedMirroring" />
	public AxisAligned2DMirroring? AccommodatedMirroring
	{
		get => _accommodatedMirroring;
		private set
		{
			// only update and raise if its different
			if ((!value.HasValue && !_accommodatedMirroring.HasValue) ||
					(value.HasValue && _accommodatedMirroring.HasValue && value.Value == _accommodatedMirroring.Value))
			{
				return;
			}

			_accommodatedMirroring = value;
			RaisePropertyChanged(nameof(AccommodatedMirroring));
		}
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.ImageSource" />
	public IRotatedRasterImageSource ImageSource
	{
		get => _imageSource;
		// Goes through UpdateImageSource, so assigning also wraps the source, replaces DataFilter
		// and switches both accommodations on.
		set => UpdateImageSource(value);
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.DataFilter"/>
	public IFenterixDataFilter DataFilter { get; private set; }

	/// <inheritdoc cref="IMediaFrameRasterImageModel.EffectiveLUT" />
	public ushort[] EffectiveLUT { get; set; }

	/// <inheritdoc cref="IMediaFrameRasterImageModel.FrameRotation" />
	public double FrameRotation { get; private set; }

	internal IBoxRoiFocusPoint FocusPoint
	{
		// The base focus point is a BoxRoiFocusPoint from the constructor; the cast yields null if
		// another kind of focus point is assigned.
		get => base.FocusPoint as IBoxRoiFocusPoint;
		set => base.FocusPoint = value;
	}

	protected override Rect3D Extent
	{
		// Centered box in physical units. Example: 1000 x 500 pixels at 0.1 per pixel gives width
		// 100 and height 50, so Rect3D(-50, -25, -50, 100, 50, 100); depth copies width. Without
		// physical sizes the scale is 1, so units are pixels.
		get
		{
			if (ImageSource is null)
				return default;

			if (ImageSource.RasterImage is not null)
			{
				var imageHeader = ImageSource.RasterImage.Header;
				var pixelScaleX = imageHeader.PhysicalPixelSizeX ?? 1;
				var pixelScaleY = imageHeader.PhysicalPixelSizeY ?? 1;
				var height = pixelScaleY * imageHeader.PixelHeight;
				var width = pixelScaleX * imageHeader.PixelWidth;
				var depth = width;

				return new Rect3D(-width / 2, -height / 2, -depth / 2, width, height, depth);
			}

			return new Rect3D();
		}
	}
	#endregion

	/// <inheritdoc cref="IMediaFrameRasterImageModel.SetRotationAngle"/>
	public void SetRotationAngle(double degrees)
	{
		// Only checks that an image source exists, so the angle itself is never rejected;
		// FitDegrees normalizes it before it is stored, and the preview is refreshed after Update.
		if (!CanSetRotationAngle(degrees))
			throw new FenterixNotAllowedException();

		_imageSource.ParentModel.Rotation = MirroringAndRotationDefinitions.FitDegrees(degrees);
		_imageSource.ParentModel.Update();
		_imageSource.ParentModel.CreateOrRefreshPreviewImage();
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.RotateByAngle"/>
	public void RotateByAngle(double degrees)
	{
		// The image is rotated first; if that throws, the focus region and FrameRotation stay
		// unchanged and no event is published.
		SetRotationAngle(Rotation + degrees);
		RotateMediaFrameByAngle(degrees);
		_eventAggregator.GetEvent<MediaFrameRotatedEvent>().Publish(new MediaFrameChangedEventArgs(MediaRoot.Guid));
	}

	public void RotateMediaFrameByAngle(double degrees)
	{
		// Turns the focus box about the Z axis and keeps its axis-aligned bounds. Example: a 200 x
		// 100 box turned 90 degrees becomes 100 x 200; at 45 degrees the bounds grow to about 212
		// x 212.
		var boxRelativeFocusPointRoi = FocusPoint.Roi.Box;
		var rotationTransform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), degrees));
		var rotatedBoxRelativeFocusPointRoi = rotationTransform.TransformBounds(boxRelativeFocusPointRoi);
		FocusPoint = FocusPoint.ChangeRegionOfInterest(rotatedBoxRelativeFocusPointRoi, null);
		// Accumulates the frame's own rotation separately from the image rotation and normalizes
		// it with FitDegrees; this value is persisted by the V2 map.
		FrameRotation = MirroringAndRotationDefinitions.FitDegrees(FrameRotation + degrees);
	}

	/// <inheritdoc cref="IRotatable.CanSetRotationAngle"/>
	public bool CanSetRotationAngle(double degrees)
	{
		return CanExecuteImageOperation();
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.CanRotateByAngle"/>
	public bool CanRotateByAngle(double degrees)
	{
		// The target angle is computed but does not affect the result, since CanSetRotationAngle
		// only checks the image source.
		return CanSetRotationAngle(Rotation + degrees);
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.SetMirroring"/>
	public void SetMirroring(AxisAligned2DMirroring mirroring)
	{
		if (!CanSetMirroring(mirroring))
			throw new FenterixNotAllowedException();

		_imageSource.ParentModel.Mirroring = mirroring;
		_imageSource.ParentModel.Update();
		_imageSource.ParentModel.CreateOrRefreshPreviewImage();
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.CanSetMirroring"/>
	public bool CanSetMirroring(AxisAligned2DMirroring mirroring)
	{
		return CanExecuteImageOperation();
	}

	/// <inheritdoc cref="IMediaFrameRasterImageModel.Mirror"/>
	public void Mirror(AxisAligned2DMirroring mirroring)
	{
		// The requested mirroring is relative to the screen, so it is first turned into an
		// absolute value for the image at its current rotation.
		SetMirroring(CalculateMirroringUpdateWithRespectToRotation(Mirroring, mirroring, Rotation));
		_eventAggregator.GetEvent<MediaFrameMirroredEvent>().Publish(new MediaFrameChangedEventArgs(MediaRoot.Guid));
	}

	public bool CanMirror(AxisAligned2DMirroring mirroring)
	{
		return CanSetMirroring(CalculateMirroringUpdateWithRespectToRotation(Mirroring, mirroring, Rotation));
	}

	public override void ReevaluateImageSourceHack()
	{
		base.ReevaluateImageSourceHack();
		OnDdAwareRasterImageSource(ddAwareRasterImageSource => ddAwareRasterImageSource.ReevaluateImageSourceHack());
	}

	#region IAnnotationHost

	/// <inheritdoc />
	public override bool CanAddAnnotation(IAnnotationModel annotationModel)
	{
		// Free text, length, angle and free-line annotations are always allowed; the two
		// orientation kinds only when NotYetAdded holds; scale, mirroring and reference
		// annotations at most once each; every other kind is refused.
		switch (annotationModel)
		{
			case IFreeTextAnnotationModel _:
			case IOrientationIndicator3DAnnotationModel _ when NotYetAdded(annotationModel):
			case IOrientationAnnotationModel _ when NotYetAdded(annotationModel):
			case ILengthMeasurementModel _:
			case IAngleMeasurementModel _:
			case IFreeLineDrawingAnnotationModel _:
				return true;

			case IScaleAnnotationModel:
				return this.NoOtherAnnotationWasAddedOfType<IScaleAnnotationModel>();

			// Too many mirroring annotations, just add one!
			case IMirroringAnnotationModel:
				return this.NoOtherAnnotationWasAddedOfType<IMirroringAnnotationModel>();

			// Too many references introduced to the document, just add one!
			case IReferenceMeasurementModel:
				return this.NoOtherAnnotationWasAddedOfType<IReferenceMeasurementModel>();

			default:
				return false;
		}
	}

	#endregion

	/// <inheritdoc />
	public override bool Accepts(IMediaBaseModel media)
	{
		// Under Lock; null or any media that is not an IRasterImageModel is refused.
		Monitor.Enter(Lock);
		try
		{
			return media as IRasterImageModel is not null;
		}
		finally
		{
			Monitor.Exit(Lock);
		}
	}

	/// <inheritdoc />
	public override bool Accepts(IMediaSummaryContainer mediaSummaryContainer)
	{
		return mediaSummaryContainer is IRasterImageContainer;
	}

	/// <inheritdoc />
	public override IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
	{
		// Media that is not a raster image costs nothing here, so RetrieveRasterImageFromMediaRoot
		// below cannot return null.
		if (!Accepts(media))
			return Enumerable.Empty<MemCostToken>();

		var rasterImageModel = RetrieveRasterImageFromMediaRoot(media);

		var loadMemCost = rasterImageModel.CalcLoadMemCost();

		// The MemCost for GPU-side caches are 16 byte-aligned by padding each pixel with inserted alpha channels.
		// Since we don't have access to the stride of our texture, use a worst case estimate of 4/3.
		var inMemPaddingFactorNumerator = 4UL;
		var inMemPaddingFactorDenominator = 3UL;
		// Multiplies before dividing so integer division loses at most one unit. Example:
		// 3,000,000 bytes becomes 4,000,000.
		var sourceMemCost = (rasterImageModel.CalculatedMemorySize * inMemPaddingFactorNumerator) / inMemPaddingFactorDenominator;

		var memCostSegment = new DisplayMediaMemCostToken(rasterImageModel, sourceMemCost, 0UL);
		// The result lists the image's own load costs followed by one token for the padded display
		// copy.
		return loadMemCost.Append(memCostSegment);
	}

	/// <inheritdoc />
	public override void OnRestoreCompleted()
	{
		base.OnRestoreCompleted();

		// Mirroring annotation is added only if the restored frame has none yet, since
		// CanAddAnnotation permits one.
		var mirroringAnnotation = new MirroringAnnotationModel();
		if (CanAddAnnotation(mirroringAnnotation))
			AddAnnotation(mirroringAnnotation);

		// After restore, a DD-aware original source is told the frame is initialized.
		OnDdAwareRasterImageSource(ddAwareRasterImageSource => ddAwareRasterImageSource.OnMediaFrameInitialized());
	}

	/// <inheritdoc />
	public override bool CanHandleInteraction(IInteraction interaction)
	{
		switch (interaction)
		{
			case AngleMeasurementInteraction:
			case ZoomClickInteraction:
			case DistanceMeasurementInteraction:
			case BrightnessContrastAdjustmentInteraction:
			case FreeTextInteraction:
			case FreeLineDrawingInteraction:
				return true;
			case ReferenceMeasurementInteraction:
				// A reference measurement is allowed when the base allows it or when no reference
				// annotation exists yet.
				return base.CanHandleInteraction(interaction) ||
					!Annotations.Any(annotation => annotation is IReferenceMeasurementModel);
			case DensityMeasurementInteraction:
				// Density measurement is accepted only for the Gray2, Gray4, Gray8 and Gray16
				// formats; other formats, or no image, fall back to the base decision.
				var rasterImageSourcePF = ImageSource?.RasterImage?.Header?.Format;
				if (rasterImageSourcePF.HasValue &&
					new[] { PixelFormats.Gray2, PixelFormats.Gray4, PixelFormats.Gray8, PixelFormats.Gray16 }.Contains(rasterImageSourcePF.Value))
					return true;
				return base.CanHandleInteraction(interaction);
			default:
				return base.CanHandleInteraction(interaction);
		}
	}

	public override void SetDisplayFocus(SimpleRay3D displayFocus)
	{
		// Only X and Y of the ray's point are used, as a bounded panning target; Z and the
		// direction are ignored.
		SetBoundedPanning(new Vector(displayFocus.Point.X, displayFocus.Point.Y));
	}

	/// <inheritdoc />
	public override bool CanAdd(IEnumerable<IFenterixViewFilter> items)
	{
		// View filters need a loaded image in Gray8 or Gray16, which is narrower than the gray
		// formats density measurement accepts.
		if (!base.CanAdd(items))
			return false;

		// Pixelformat must match spec
		if (ImageSource == null)
		{
			return false;
		}

		IFenterixRasterImage image = ImageSource.RasterImage;
		return image.Header.Format == PixelFormats.Gray8 || image.Header.Format == PixelFormats.Gray16;
	}

	/// <inheritdoc />
	public override void OnClosing()
	{
		// The parent model's subscription is removed before the base closing logic runs.
		_propertyChangedHandler.Unregister();
		base.OnClosing();
	}

	/// <inheritdoc />
	public override void OnClosed()
	{
		DataFilter = null;
		// ImageSource is disposed here, after the data filter reference is dropped, when one is
		// present.
		ImageSource?.Dispose();
		base.OnClosed();
	}

	/// <inheritdoc />
	protected override SimpleRay3D CalculateDisplayFocus()
	{
		return MediaFrameSharedBehavior.CalculateDefaultDisplayFocus(this);
	}

	protected override void UpdateCamera(
		double zoom, Vector panning, double resolution, Size viewportSize,
		out Matrix3D viewTransform, out Matrix3D projectionTransform)
	{
		MediaFrameSharedBehavior.GetMatricesFor2DProjectionFrame(resolution, panning, viewportSize, out viewTransform, out projectionTransform);
	}

	/// <inheritdoc />
	protected override void OnMediaRootChanged(IMediaBaseModel oldValue, IMediaBaseModel newValue)
	{
		// The whole switch runs under Lock so the image source, focus point and LUT are replaced
		// together.
		lock (Lock)
		{
			base.OnMediaRootChanged(oldValue, newValue);

			if (MediaRoot is null)
			{
				// Prevent image source from keeping filter after media is removed
				SetImageSource(null);
				return;
			}

			try
			{
				// Non-raster media throws InvalidCastException here and is handled by the catch
				// below.
				var mediaRasterImageModel = (IRasterImageModel)MediaRoot;

				VelnoLin.Infrastructure.Core.Assertions.Assertion.IsTrue(mediaRasterImageModel.IsLoaded,
					"Raster image model must be loaded");

				var imageSourceInstance = mediaRasterImageModel.GetDefaultSourceInstance();

				// Must run before UpdateImageRelatedProperties, which reads the header and pixel
				// sizes of the image returned here.
				IFenterixRasterImage imageSource = UpdateImageSource(imageSourceInstance);

				UpdateImageRelatedProperties(imageSource);

				var frameConfiguration = TryGetDefaultFrameConfiguration(mediaRasterImageModel);
				// Without a default frame configuration the LUT is an empty array rather than
				// null.
				EffectiveLUT = frameConfiguration is not null ? frameConfiguration.LUT : new ushort[] { };
			}
			catch (Exception ex)
			{
				// On any failure the source is cleared, the error is logged with the media's GUID
				// and category, and the exception is wrapped in a FenterixReadException.
				SetImageSource(null);
				Logger.Error($"Could not load media {MediaRoot} GUID: {MediaRoot.Guid}, Category: {MediaRoot.MediaDescriptor.Category}");
				ex.WrapToFenterixException(new FenterixReadException(
					$"Problem reading model data for category {MediaRoot.MediaDescriptor.Category} with GUID {MediaRoot.Guid}", ex));
			}
		}
	}

	[MapperInitialization]
	private static void InitializeMapper()
	{
		// Both versions are registered under the same key; V2 adds FrameRotation to what V1 maps.
		DefineMapV1();
		DefineMapV2();
	}

	private static void DefineMapV1()
	{
		MetaDataMapper.DefineMap<MediaFrameRasterImageModel>(1, FrameMapKey, true).Action((i, meta) =>
		{
			// DataFilter is written only when it exists and reports itself mappable.
			if (i.DataFilter != null && i.DataFilter.IsMappable())
			{
				meta.SetValue(nameof(MediaFrameRasterImageModel.DataFilter), FrameMapKey, 1, i.DataFilter.Map());
			}
		}, (meta, i) =>
		{
			if (i.DataFilter != null && i.DataFilter.IsMappable())
			{
				// Reading fills the existing DataFilter in place, so it only takes effect once an
				// image source has set DataFilter.
				i.DataFilter.Map(meta.GetValue<MetaObject>(nameof(MediaFrameRasterImageModel.DataFilter), null));
			}
		});
	}

	private static void DefineMapV2()
	{
		MetaDataMapper.DefineMap<MediaFrameRasterImageModel>(2, FrameMapKey, false)
			.Prop<double, double>(frame => frame.FrameRotation, null, null, null)
			.Action((i, meta) =>
		{
			if (i.DataFilter != null && i.DataFilter.IsMappable())
			{
				meta.SetValue(nameof(MediaFrameRasterImageModel.DataFilter), FrameMapKey, 1, i.DataFilter.Map());
			}
		}, (meta, i) =>
		{
			if (i.DataFilter != null && i.DataFilter.IsMappable())
			{
				i.DataFilter.Map(meta.GetValue<MetaObject>(nameof(MediaFrameRasterImageModel.DataFilter), null));
			}
		});
	}

	private static IRasterImageModel RetrieveRasterImageFromMediaRoot(object root)
	{
		// Returns null for anything that is not an IRasterImageModel, including null.
		if (root is not IRasterImageModel model)
			return null;

		return model;
	}

	private static AxisAligned2DMirroring CalculateMirroringUpdateWithRespectToRotation(AxisAligned2DMirroring currentMirroring, AxisAligned2DMirroring mirroringUpdate, double rotation)
	{
		// Exact comparison after FitDegrees: only exactly 90 or 270 complement the update, so 89.9
		// or 45 apply it unchanged.
		var position = MirroringAndRotationDefinitions.FitDegrees(rotation);
		if (position == 90 || position == 270)
			mirroringUpdate = ~mirroringUpdate;

		// XOR makes the update a toggle: applying the same update twice restores the previous
		// mirroring.
		return currentMirroring ^ mirroringUpdate;
	}

	private void UpdateImageRelatedProperties(IFenterixRasterImage image)
	{
		InitializeFocusPoint(image);
		// Content size stays in pixels; the length unit is micrometers when the header has a
		// physical pixel width, otherwise pixels, and OriginalLengthUnit records that initial
		// choice.
		ContentSize = new Size(image.Header.PixelWidth, image.Header.PixelHeight);
		LengthUnit = new LengthUnit(1d,
			image.Header.PhysicalPixelSizeX.HasValue ? LogicalUnit.Micrometer : LogicalUnit.Pixel);
		OriginalLengthUnit = LengthUnit.LogicalUnit;
	}

	private void InitializeFocusPoint(IFenterixRasterImage image)
	{
		// Requires PixelSizeX and PixelSizeY to have values; Value on an empty nullable throws.
		// Example: 800 x 600 at 0.5 gives Rect3D(-200, -150, 0, 400, 300, 0), a flat centered box.
		var width = image.Header.PixelWidth * image.PixelSizeX.Value;
		var height = image.Header.PixelHeight * image.PixelSizeY.Value;

		FocusPoint = FocusPoint.ChangeRegionOfInterest(new Rect3D(-width / 2, -height / 2, 0, width, height, 0), null);
	}

	private void SetImageSource(RotatedRasterImageSource imageSource)
	{
		lock (Lock)
		{
			// Reassigning the same instance does nothing and raises no event.
			if (_imageSource == imageSource)
				return;

			// Detaches from the old parent model before attaching to the new one, so only the
			// current source's changes reach the handler.
			if (_imageSource is not null)
				_imageSource.ParentModel.PropertyChanged -= _propertyChangedHandler.Handler;
			_imageSource = imageSource;
			if (_imageSource is not null)
				_imageSource.ParentModel.PropertyChanged += _propertyChangedHandler.Handler;
		}

		// Raised outside the lock so listeners do not run while Lock is held.
		RaisePropertyChanged(nameof(ImageSource));
	}

	private IFenterixRasterImage UpdateImageSource(IFilteredRasterImageSource filteredRasterImageSource)
	{
		// An argument that already is a RotatedRasterImageSource is used as is; anything else is
		// wrapped.
		var rotationWrapperSource = filteredRasterImageSource as RotatedRasterImageSource ??
									new RotatedRasterImageSource(filteredRasterImageSource);
		var result = rotationWrapperSource.RasterImage;

		if (filteredRasterImageSource is IDDAwareRasterImageSource ddAwareRasterImageSource)
			ddAwareRasterImageSource.SetFrameReference(this);

		SetImageSource(rotationWrapperSource);

		// DataFilter keeps the unwrapped argument, not the rotation wrapper.
		DataFilter = filteredRasterImageSource;

		// Accomodate mirroring and rotation per default
		AccomodateRotation = true;
		AccommodateMirroring = true;

		return result;
	}

	private void UnregisterPropertyChangedHandler(WeakEventHandler<MediaFrameRasterImageModel, PropertyChangedEventArgs> weakEventHandler)
	{
		// Detaches from whatever source is current when the weak handler unregisters.
		_imageSource.ParentModel.PropertyChanged -= weakEventHandler.Handler;
	}

	/// <summary>
	/// Event fired on every change to the properties of <see cref="_imageSource" />.
	/// </summary>
	/// <param name="sender">Sender of the event</param>
	/// <param name="eventArgs">Event arguments</param>
	private void OnRasterImagePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
	{
		// Names are compared with this class's own Rotation and Mirroring names, which the parent
		// model is expected to use too; other property changes are ignored.
		if (eventArgs.PropertyName.Equals(nameof(Mirroring)))
		{
			RaisePropertyChanged(nameof(Mirroring));
			DoAccommodateMirroring();
		}
		else if (eventArgs.PropertyName.Equals(nameof(Rotation)))
		{
			RaisePropertyChanged(nameof(Rotation));
			DoAccommodateRotation();
		}
	}

	/// <summary>
	/// Compensates the view for a new image rotation, so the visible region keeps its place and
	/// scale.
	/// </summary>
	private void DoAccommodateRotation()
	{
		if (!AccomodateRotation)
			return;

		if (!AccomodatedRotation.HasValue)
		{
			Assertion.Fail("Internal Error, cannot accommodate rotation without set accommodated rotation angle.");
			return;
		}

		if (!Rotation.AlmostEqual(AccomodatedRotation.Value))
		{
			Matrix rotateOffTransform = new Matrix();
			// Turns back by the difference between the baseline and the new rotation, in degrees.
			// Example: 400 x 300 at baseline 0 rotated to 90 gives 300 x 400 bounds and a zoom
			// multiplier of 300 / 300 = 1.
			rotateOffTransform.Rotate(AccomodatedRotation.Value - Rotation);
			var currentSize = new Rect(0, 0, Width, Height);
			currentSize.Transform(rotateOffTransform);

			// At 45 degrees, 400 x 300 bounds grow to about 495 x 495, so the zoom is multiplied
			// by 300 / 495, about 0.61.
			var zoomMultiplier = Math.Min(Width, Height) / Math.Min(currentSize.Width, currentSize.Height);

			var transformedPanning = rotateOffTransform.Transform(Panning);

			Width = currentSize.Width;
			Height = currentSize.Height;
			Panning = transformedPanning;
			Zoom *= zoomMultiplier;
		}

		// The baseline moves to the new rotation even when no compensation was needed.
		AccomodatedRotation = Rotation;
	}

	private void DoAccommodateMirroring()
	{
		if (!AccommodateMirroring)
			return;

		if (!AccommodatedMirroring.HasValue)
		{
			Assertion.Fail("Internal Error, cannot accommodate mirroring without set accommodated mirroring.");
			return;
		}

		// Unlike rotation, mirroring changes no view geometry; only the baseline is moved to the
		// current value.
		var currentMirroring = Mirroring;
		var desiredMirroring = AccommodatedMirroring.Value;

		if (currentMirroring != desiredMirroring)
		{
			AccommodatedMirroring = Mirroring;
		}
	}

	private void OnDdAwareRasterImageSource(Action<IDDAwareRasterImageSource> action)
	{
		RotatedRasterImageSource localImageSource;
		// The source is read under Lock and the action runs outside it, so callbacks never hold
		// Lock.
		lock (Lock)
			localImageSource = _imageSource;

		// Works on the source under the rotation wrapper; nothing happens when there is no source
		// or it is not DD-aware.
		if (localImageSource?.GetOriginalImageSource() is IDDAwareRasterImageSource ddAwareRasterImageSource)
		{
			action(ddAwareRasterImageSource);
		}
	}

	private bool CanExecuteImageOperation()
	{
		// Every rotate and mirror operation depends only on an image source being present.
		return _imageSource != null;
	}
}

/*
 * Gathers thin static wrappers that cast untyped object arguments to a concrete type and forward
 * to one member or library call. It also holds a nested Lambdas class whose static delegate fields
 * cache methods bound to one shared instance, for LINQ pipelines that copy a focus point,
 * annotations and filters from a source frame to a target frame. The wrappers keep no state: a
 * cast to a reference type throws InvalidCastException on a wrong type, and reading a member
 * through a null argument throws NullReferenceException. CopyFilters clears the target before
 * adding copies, while CopyAnnotations adds to whatever annotations the target already has.
 * MediaChangeClosure stores an old and a new media value so a one-argument callback can pass both
 * on.
 */
#region using
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Base;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
#endregion

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base;
/// <summary>
/// <see cref="MediaFrameBase"/> is the model class of a media acquisition. 
/// This can be an image, a video, etc. 
/// </summary>
public abstract partial class MediaFrameBase
    : NotifyPropertyChangedBase,
        IMediaFrameModelInternal,
        IFilterHost,
        IAnnotationHost,
        IMixinHost,
        ISessionPersistenceAware,
        IClosable,
        IIdentifyable,
        IInteractionHost,
        IFilterInitialize
{
    /// <summary>
    /// Passes all four values unchanged and in the same order to
    /// AdaptationHelper.CalculateResolution, which sets what each one means.
    /// </summary>
    internal static double CalculateResolution(double d, double e, double g, double i)
    {
        return AdaptationHelper.CalculateResolution(d, e, g, i);
    }

    /// <summary>
    /// Delegate.Combine accepts a null on either side and returns the other delegate, so combining
    /// null with handler h yields h. The result comes back as object, so the caller must cast it to
    /// the event's delegate type.
    /// </summary>
    internal static object CombineDelegates(object d, object e)
    {
        return Delegate.Combine((Delegate)d, (Delegate)e);
    }

    /// <summary>
    /// Delegate.Remove takes the last occurrence of e's invocation list out of d. Removing the only
    /// handler yields null, and removing a handler that is not present returns d unchanged.
    /// </summary>
    internal static object RemoveDelegate(object d, object e)
    {
        return Delegate.Remove((Delegate)d, (Delegate)e);
    }

    /// <summary>
    /// d must be a MediaFrameBase and e an IAnnotationModel. The frame's own CanAddAnnotation makes
    /// the decision.
    /// </summary>
    internal static bool CanAddAnnotationTo(object d, object e)
    {
        return ((MediaFrameBase)d).CanAddAnnotation((IAnnotationModel)e);
    }

    /// <summary>
    /// The argument order is the reverse of CanAddAnnotationTo: the annotation comes first and the
    /// frame second.
    /// </summary>
    internal static void AssociateAnnotation(object d, object e)
    {
        ((IAnnotationModel)d).AssociateWith((IMediaFrameModel)e);
    }

    internal static void RemoveAnnotationHandler(object d, object e)
    {
        ((IAnnotationModel)d).RemoveEventHandler((PropertyChangedEventHandler)e);
    }

    internal static double GetRadius(object d)
    {
        return ((MediaFrameBase)d).Radius;
    }

    /// <summary>
    /// Hands the point, matrix and rectangle to Point3DExtensions.Project. UnprojectPoint below
    /// passes the same three values to Unproject.
    /// </summary>
    internal static Point3D ProjectPoint(Point3D d, Matrix3D e, Rect g)
    {
        return Point3DExtensions.Project(d, e, g);
    }

    internal static Point3D UnprojectPoint(Point3D d, Matrix3D e, Rect g)
    {
        return Point3DExtensions.Unproject(d, e, g);
    }

    internal static Size MultiplySize(Size d, double e)
    {
        return SizeExtensions.Multiply(d, e);
    }

    /// <summary>
    /// The VisualizationInfoResult getters below all take an object argument, so callers can pass a
    /// result they only hold as object.
    /// </summary>
    internal static Rect GetResultRoi(object d)
    {
        return ((VisualizationInfoResult)d).Roi;
    }

    internal static double GetResultRadius(object d)
    {
        return ((VisualizationInfoResult)d).Radius;
    }

    internal static bool AlmostEqual(double d, double e, double g)
    {
        return FloatingPointExtensions.AlmostEqual(d, e, g);
    }

    internal static double GetResultResolution(object d)
    {
        return ((VisualizationInfoResult)d).Resolution;
    }

    /// <summary>
    /// Vector division scales both components, so (4, 6) / 2 gives (2, 3). Dividing by zero gives
    /// infinity or NaN under double arithmetic rather than throwing.
    /// </summary>
    internal static Vector DivideVector(Vector d, double e)
    {
        return d / e;
    }

    internal static Size GetResultSize(object d)
    {
        return ((VisualizationInfoResult)d).Size;
    }

    /// <summary>
    /// Adds component by component, so (1, 2) + (3, 4) gives (4, 6).
    /// </summary>
    internal static Vector AddVectors(Vector d, Vector e)
    {
        return d + e;
    }

    /// <summary>
    /// d must be an ILogger, e the format string and g the argument array, which is handed over as
    /// the params array as it stands.
    /// </summary>
    internal static void LogDebugFormat(object d, object e, object g)
    {
        ((ILogger)d).DebugFormat((string)e, (object[])g);
    }

    internal static bool IsCroppingAdjustmentNecessary(double d, double e, double g, double i)
    {
        return AdaptationHelper.IsCroppingAdjustmentNecessary(d, e, g, i);
    }

    /// <summary>
    /// e must be a VisualizationInfoResult; the crop itself is done by AdaptationHelper.Crop.
    /// </summary>
    internal static FrameState CropFrameState(FrameState d, object e, Thickness g, bool i)
    {
        return AdaptationHelper.Crop(d, (VisualizationInfoResult)e, g, i);
    }

    /// <summary>
    /// Goes through the TypeMapping Map extension. The mapped result is returned as object, so the
    /// caller casts it to the expected DTO or model type.
    /// </summary>
    internal static object MapObject(object d)
    {
        return VelnoLin.Tools.TypeMapping.Extensions.Map(d);
    }

    internal static void SetDtoGuid(object d, Guid e)
    {
        ((DtoStandardBase)d).Guid = e;
    }

    internal static void SetDtoKey(object d, int e)
    {
        ((DtoBase)d).Key = e;
    }

    /// <summary>
    /// d must be a MediaFrameDtoTypeKeyAttribute, so the caller must already have read the
    /// attribute from a type.
    /// </summary>
    internal static object GetLogicalIdentifier(object d)
    {
        return ((MediaFrameDtoTypeKeyAttribute)d).LogicalIdentifier;
    }

    internal static void SetFrameTypeQualifiedName(object d, object e)
    {
        ((MediaFrameDto)d).FrameTypeQualifiedName = (string)e;
    }

    internal static object GetPersistenceDto(object d)
    {
        return ((MediaFramePersistenceBag)d).Dto;
    }

    internal static Guid GetDtoGuid(object d)
    {
        return ((DtoStandardBase)d).Guid;
    }

    internal static int GetDtoKey(object d)
    {
        return ((DtoBase)d).Key;
    }

    /// <summary>
    /// Because e is typed as object, the call binds to the single-argument overload of
    /// string.Format. An array is therefore formatted as one value, not spread over several
    /// placeholders. For example, "Frame {0}" with 7 gives "Frame 7".
    /// </summary>
    internal static object FormatString(object d, object e)
    {
        return string.Format((string)d, e);
    }

    internal static object GetRootNode(object d)
    {
        return ((IMediaBaseModel)d).RootNode;
    }

    internal static object GetPatient(object d)
    {
        return ((IMediaBaseModelRoot)d).Patient;
    }

    /// <summary>
    /// Returns true only when the two Guids differ, so two equal Guids give false.
    /// </summary>
    internal static bool AreGuidsDifferent(Guid d, Guid e)
    {
        return d != e;
    }

    internal static object GetPersistenceMetadata(object d)
    {
        return ((MediaFramePersistenceBag)d).Metadata;
    }

    /// <summary>
    /// Forwards both interactions to the frame's InteractionChanged in the order given.
    /// </summary>
    internal static void RaiseInteractionChanged(object d, object e, object g)
    {
        ((MediaFrameBase)d).InteractionChanged((IInteraction)e, (IInteraction)g);
    }

    internal static object ChangeFocusPointPosition(object d, Point3D e)
    {
        return ((IFenterixFocusPoint)d).ChangePosition(e);
    }

    /// <summary>
    /// Returns false once the enumerator has moved past its last element; the caller reads Current
    /// only after a true result.
    /// </summary>
    internal static bool MoveNext(object d)
    {
        return ((IEnumerator)d).MoveNext();
    }

    /// <summary>
    /// Calling Invoke on a null handler throws, so the caller must ensure at least one subscriber.
    /// g must be an EventArgs or null.
    /// </summary>
    internal static void InvokeEventHandler(object d, object e, object g)
    {
        ((EventHandler)d).Invoke(e, (EventArgs)g);
    }

    internal static object GetMediaFrameConfiguration(object d)
    {
        return ((IAcquisitionInfo)d).MediaFrameConfiguration;
    }

    /// <summary>
    /// Static entry points that let code outside the class run the private map definitions
    /// DefineMapV1 and DefineMapV2.
    /// </summary>
    internal static void InvokeDefineMapV1()
    {
        DefineMapV1();
    }

    internal static void InvokeDefineMapV2()
    {
        DefineMapV2();
    }

    internal static int GetAutoPostBrightness(object d)
    {
        return ((AutoPostProcItemModel)d).Brightness;
    }

    internal static bool AreLegacyPostProcInfoPresent(object d)
    {
        return ((IMediaFrameConfiguration)d).AreLegacyPostProcInfoPresent;
    }

    internal static bool IsAutopost(object d)
    {
        return ((AutoPostProcItemModel)d).Autopost;
    }

    internal static object GetFileType(object d)
    {
        return ((IMediaBaseModel)d).FileType;
    }

    /// <summary>
    /// string.StartsWith(string) compares using the current culture. An empty prefix always gives
    /// true, and a null prefix throws ArgumentNullException.
    /// </summary>
    internal static bool StartsWith(object d, object e)
    {
        return ((string)d).StartsWith((string)e);
    }

    internal static object GetMediaDescriptor(object d)
    {
        return ((IMediaBaseModel)d).MediaDescriptor;
    }

    internal static object GetClassicTakeType(object d)
    {
        return ClassicTakeTypeHelper.GetType((string)d);
    }

    internal static object GetMetaDataMapper()
    {
        return MetaDataMapper;
    }

    internal static object TryGetViewFilterInstance(object d, object e)
    {
        return ((IFilterLocator)d).TryGetViewFilterInstance((IFilterHandle)e);
    }

    /// <summary>
    /// Subscribe and unsubscribe come as a pair. The same handler instance must be passed to
    /// RemovePropertyChangedHandler, or the subscription stays.
    /// </summary>
    internal static void AddPropertyChangedHandler(object d, object e)
    {
        ((INotifyPropertyChanged)d).PropertyChanged += (PropertyChangedEventHandler)e;
    }

    internal static void RemovePropertyChangedHandler(object d, object e)
    {
        ((INotifyPropertyChanged)d).PropertyChanged -= (PropertyChangedEventHandler)e;
    }

    /// <summary>
    /// Its instance methods become delegates bound to the single Instance object. The static fields
    /// cache those delegates so they are built once rather than on every call.
    /// </summary>
    [Serializable]
    private sealed class Lambdas
    {
        public static readonly MediaFrameBase.Lambdas Instance = new MediaFrameBase.Lambdas();
        /// <summary>
        /// Each field stays null until code assigns it. CopyAnnotations and CopyFilters fill
        /// isAnnotationMappable, copyAnnotation, isFilterMappable and copyFilterElement on first
        /// use.
        /// </summary>
        public static Action<MediaFrameBase, MediaFrameBase> copyFocusPoint;
        public static Func<IAnnotationModel, bool> isAnnotationMappable;
        public static Func<IAnnotationModel, IAnnotationModel> copyAnnotation;
        public static Action<MediaFrameBase, MediaFrameBase> copyAnnotations;
        public static Func<IFilterChainElement, bool> isFilterMappable;
        public static Func<IFilterChainElement, FilterChainElement> copyFilterElement;
        public static Action<MediaFrameBase, MediaFrameBase> copyFilters;
        public static Func<IFilterChainElement, IFenterixViewFilter> getFilter;
        public static Func<IFenterixViewFilter, bool> isNotNull;
        public static Func<IFenterixViewFilter, FilterChainElement> createFilterElement;
        public static Func<IFilterChainElement, IFenterixViewFilter> getViewFilter;
        public static Func<IFilterChainElement, IFenterixViewFilter> getFilterOfElement;
        public static Action<IFilterChainElement> disposeFilter;
        public static Func<IFilterChainElement, IFenterixViewFilter> getFilterToCompare;
        public static Func<IFenterixViewFilter, IFenterixViewFilter, bool> areFiltersEqual;
        public static Func<IAnnotationModel, bool> isAnnotationMappableV1;
        public static Action<MediaFrameBase, IAnnotationModel> addAnnotationV1;
        public static Func<IFilterChainElement, bool> isFilterMappableV1;
        public static Action<MediaFrameBase, IFilterChainElement> addFilterV1;
        public static Action<MediaFrameBase> clearFiltersV1;
        public static Action<MediaFrameBase, MetaObject<MediaFrameBase>> writeMappingV1;
        public static Action<MetaObject<MediaFrameBase>, MediaFrameBase> writeReverseMappingV1;
        public static Func<IAnnotationModel, bool> isAnnotationMappableV2;
        public static Action<MediaFrameBase, IAnnotationModel> addAnnotationV2;
        public static Func<IFilterChainElement, bool> isFilterMappableV2;
        public static Action<MediaFrameBase, IFilterChainElement> addFilterV2;
        public static Action<MediaFrameBase> clearFiltersV2;
        public static Action<MediaFrameBase, MetaObject<MediaFrameBase>> writeMappingV2;
        public static Action<MetaObject<MediaFrameBase>, MediaFrameBase> writeReverseMappingV2;

        internal void CopyFocusPoint(MediaFrameBase src, MediaFrameBase dst)
        {
            // Cloning gives the target its own focus point instead of sharing the source's object.
            // A null source focus point throws inside CloneFocusPoint.
            dst.FocusPoint = (IFenterixFocusPoint)CloneFocusPoint(src.FocusPoint);
        }
        internal void CopyAnnotations(MediaFrameBase mediaFrameSource, MediaFrameBase mediaFrameTarget)
        {
            IFenterixReadOnlyList<IAnnotationModel> e = mediaFrameSource.Annotations;
            Func<IAnnotationModel, bool> g = isAnnotationMappable;
            // Does the same lazy caching as the ?? assignments in the next statement, written as
            // an explicit null check.
            if (g == null)
            {
                g = new Func<IAnnotationModel, bool>(Instance.IsAnnotationMappable);
                isAnnotationMappable = g;
            }
            // The query is lazy: ForEach runs it, and each mappable annotation is copied and then
            // added to the target one at a time. Annotations already on the target stay.
            IEnumerableExtensions.ForEach(e.Where(g).Select(copyAnnotation ?? (copyAnnotation = new Func<IAnnotationModel, IAnnotationModel>(Instance.CopyAnnotation))), mediaFrameTarget.AddAnnotation);
        }
        internal bool IsAnnotationMappable(IAnnotationModel annotationModel)
        {
            return IsMappable((object)annotationModel);
        }
        internal IAnnotationModel CopyAnnotation(IAnnotationModel annotationModel)
        {
            return VelnoLin.Tools.TypeMapping.Extensions.Copy(annotationModel);
        }
        internal void CopyFilters(MediaFrameBase mediaFrameSource, MediaFrameBase mediaFrameTarget)
        {
            // Clearing first leaves the target holding only copies of the source's mappable
            // filters, in the source's order.
            mediaFrameTarget.ClearFilters();
            mediaFrameTarget.Add(mediaFrameSource.Filters.Where(isFilterMappable ?? (isFilterMappable = new Func<IFilterChainElement, bool>(Instance.IsFilterMappable))).Select(copyFilterElement ?? (copyFilterElement = new Func<IFilterChainElement, FilterChainElement>(Instance.CopyFilterElement))));
        }
        internal bool IsFilterMappable(IFilterChainElement filterChainElement)
        {
            return IsMappable(GetElementFilter((object)filterChainElement));
        }
        internal FilterChainElement CopyFilterElement(IFilterChainElement filterChainElement)
        {
            // The copy keeps the source element's active flag, so an inactive source element gives
            // an inactive copy around a copied filter.
            return new FilterChainElement(VelnoLin.Tools.TypeMapping.Extensions.Copy((IFenterixViewFilter)GetElementFilter((object)filterChainElement)), IsElementActive((object)filterChainElement));
        }
        internal IFenterixViewFilter GetFilter(IFilterChainElement filterChainElement)
        {
            return filterChainElement.Filter;
        }
        internal bool IsNotNull(IFenterixViewFilter fenterixViewFilter)
        {
            return fenterixViewFilter != null;
        }
        internal FilterChainElement CreateFilterElement(IFenterixViewFilter item)
        {
            // Elements built here are always active, unlike CopyFilterElement, which carries over
            // the source's flag.
            return new FilterChainElement(item, true);
        }
        internal IFenterixViewFilter GetViewFilter(IFilterChainElement filterChainElement)
        {
            return (IFenterixViewFilter)GetElementFilter((object)filterChainElement);
        }
        internal IFenterixViewFilter GetFilterOfElement(IFilterChainElement filterChainElement)
        {
            return filterChainElement.Filter;
        }
        /// <summary>
        /// Disposes the element's filter, not the element. The filter must implement IDisposable,
        /// or the cast in DisposeObject throws.
        /// </summary>
        internal void DisposeFilter(IFilterChainElement filter)
        {
            DisposeObject(GetElementFilter((object)filter));
        }
        internal IFenterixViewFilter GetFilterToCompare(IFilterChainElement filter)
        {
            return (IFenterixViewFilter)GetElementFilter((object)filter);
        }
        /// <summary>
        /// Equality is decided by filterA's IsEqualTo, so a null filterA throws while a null
        /// filterB is left to that method.
        /// </summary>
        internal bool AreFiltersEqual(IFenterixViewFilter filterA, IFenterixViewFilter filterB)
        {
            return filterA.IsEqualTo(filterB);
        }
        internal bool IsAnnotationMappableV1(IAnnotationModel i)
        {
            return IsMappable((object)i);
        }
        internal void AddAnnotationV1(MediaFrameBase i, IAnnotationModel annotation)
        {
            AddAnnotationTo((object)i, (object)annotation);
        }
        internal bool IsFilterMappableV1(IFilterChainElement i)
        {
            return IsMappable(GetElementFilter((object)i));
        }
        /// <summary>
        /// The single element is wrapped in a one-item array because the frame's Add takes a
        /// sequence of elements.
        /// </summary>
        internal void AddFilterV1(MediaFrameBase i, IFilterChainElement filter)
        {
            i.Add(new IFilterChainElement[] { filter });
        }
        internal void ClearFiltersV1(MediaFrameBase i)
        {
            i.ClearFilters();
        }
        /// <summary>
        /// Writes only o to standard output through its ToString. The V2 write methods below do the
        /// same.
        /// </summary>
        internal void WriteMappingV1(MediaFrameBase @base, MetaObject<MediaFrameBase> o)
        {
            Console.WriteLine(o);
        }
        internal void WriteReverseMappingV1(MetaObject<MediaFrameBase> o, MediaFrameBase @base)
        {
            Console.WriteLine(o);
        }
        internal bool IsAnnotationMappableV2(IAnnotationModel i)
        {
            return IsMappable((object)i);
        }
        internal void AddAnnotationV2(MediaFrameBase i, IAnnotationModel annotation)
        {
            AddAnnotationTo((object)i, (object)annotation);
        }
        internal bool IsFilterMappableV2(IFilterChainElement i)
        {
            // Reads Filter directly rather than through GetElementFilter; both give the element's
            // Filter value to IsMappable.
            return VelnoLin.Tools.TypeMapping.Extensions.IsMappable(i.Filter);
        }
        internal void AddFilterV2(MediaFrameBase i, IFilterChainElement filter)
        {
            i.Add(new IFilterChainElement[] { filter });
        }
        internal void ClearFiltersV2(MediaFrameBase i)
        {
            ClearFiltersOf((object)i);
        }
        internal void WriteMappingV2(MediaFrameBase @base, MetaObject<MediaFrameBase> o)
        {
            Console.WriteLine(o);
        }
        internal void WriteReverseMappingV2(MetaObject<MediaFrameBase> o, MediaFrameBase @base)
        {
            Console.WriteLine(o);
        }
        /// <summary>
        /// Clone returns a value that CopyFocusPoint casts back to IFenterixFocusPoint.
        /// </summary>
        internal static object CloneFocusPoint(object d)
        {
            return ((IFenterixFocusPoint)d).Clone();
        }
        internal static bool IsMappable(object d)
        {
            return VelnoLin.Tools.TypeMapping.Extensions.IsMappable(d);
        }
        internal static object GetElementFilter(object d)
        {
            return ((IFilterChainElement)d).Filter;
        }
        internal static bool IsElementActive(object d)
        {
            return ((IFilterChainElement)d).IsActive;
        }
        /// <summary>
        /// Throws InvalidCastException when the object does not implement IDisposable.
        /// </summary>
        internal static void DisposeObject(object d)
        {
            ((IDisposable)d).Dispose();
        }
        internal static void AddAnnotationTo(object d, object e)
        {
            ((MediaFrameBase)d).AddAnnotation((IAnnotationModel)e);
        }
        internal static void ClearFiltersOf(object d)
        {
            ((MediaFrameBase)d).ClearFilters();
        }
    }
    private sealed partial class MediaChangeClosure
    {
        /// <summary>
        /// oldValue and value are set before ApplyToAnnotation runs. Both are passed through to
        /// HandleMediaChange as they are.
        /// </summary>
        public IMediaBaseModel oldValue;
        public IMediaBaseModel value;

        /// <summary>
        /// Takes a single annotation, so it fits one-argument callbacks such as a per-annotation
        /// ForEach, while still handing both stored media values to HandleMediaChange.
        /// </summary>
        internal void ApplyToAnnotation(IAnnotationModel annotation)
        {
            HandleMediaChange((object)annotation, (object)oldValue, (object)value);
        }
    }
}

/*
 * Bundles eight dependencies of a media-frame view model base into one object. The constructor
 * stores each argument as given, and internal read-only properties expose them only to code in the
 * same assembly. The factory delegates are kept without being called, so the consumer decides when
 * to create each adapter or listener.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Presentation.Common.Arguments;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.IDataTypes;
using System;

namespace VelnoLin.Presentation.Model.MediaFrame.Base
{
    public class MediaFrameViewModelBaseDIArgs
    {
        private readonly ILoggerService _loggerService;
        /// <summary>
        /// This talk-through listener is held as a single instance, while plain property-changed
        /// listeners come from the factory delegate below.
        /// </summary>
        private readonly INotifyPropertyChangedTalkThroughListener _notifyPropertyChangedTalkThroughListener;
        private readonly Func<INotifyPropertyChangedListener> _notifyPropertyChangedListenerFactory;
        private readonly Func<IVolumeModelAdapter> _volumeModelAdapterFactory;
        private readonly Func<IMeshModelAdapter> _meshModelAdapterFactory;
        /// <summary>
        /// This delegate yields another argument bundle rather than an adapter. Its property at the
        /// bottom reuses the bundle's type name as the member name.
        /// </summary>
        private readonly Func<AnnotationAdapterDIArgs> _annotationAdapterDIArgs;
        private readonly IFilterProgressManager _filterProgressManager;
        private readonly ISiteManager _siteManager;

        /// <summary>
        /// No argument is checked. A null service is stored as is and only shows up when a consumer
        /// reads and uses the matching property.
        /// </summary>
        public MediaFrameViewModelBaseDIArgs(
            ILoggerService loggerService,
            INotifyPropertyChangedTalkThroughListener notifyPropertyChangedTalkThroughListener,
            Func<INotifyPropertyChangedListener> notifyPropertyChangedListenerFactory,
            Func<IVolumeModelAdapter> volumeModelAdapterFactory,
            Func<IMeshModelAdapter> meshModelAdapterFactory,
            Func<AnnotationAdapterDIArgs> annotationAdapterDIArgs,
            IFilterProgressManager filterProgressManager,
            ISiteManager siteManager)
        {
            _loggerService = loggerService;
            _notifyPropertyChangedTalkThroughListener = notifyPropertyChangedTalkThroughListener;
            _notifyPropertyChangedListenerFactory = notifyPropertyChangedListenerFactory;
            _volumeModelAdapterFactory = volumeModelAdapterFactory;
            _meshModelAdapterFactory = meshModelAdapterFactory;
            _annotationAdapterDIArgs = annotationAdapterDIArgs;
            _filterProgressManager = filterProgressManager;
            _siteManager = siteManager;
        }

        internal ILoggerService LoggerService => _loggerService;

        internal ISiteManager SiteManager => _siteManager;

        internal IFilterProgressManager FilterProgressManager => _filterProgressManager;

        internal INotifyPropertyChangedTalkThroughListener NotifyPropertyChangedTalkThroughListener => _notifyPropertyChangedTalkThroughListener;

        internal Func<INotifyPropertyChangedListener> NotifyPropertyChangedListenerFactory => _notifyPropertyChangedListenerFactory;

        internal Func<IVolumeModelAdapter> VolumeModelAdapterFactory => _volumeModelAdapterFactory;

        internal Func<IMeshModelAdapter> MeshModelAdapterFactory => _meshModelAdapterFactory;

        internal Func<AnnotationAdapterDIArgs> AnnotationAdapterDIArgs => _annotationAdapterDIArgs;
    }
}

/*
 * Adapts one media summary container to the timeline item base, reading key, sort date, preview
 * path, icons and anatomic regions from its Info. The constructor records the creation time, then
 * AttachData copies flags and descriptor name into base properties; later calls may swap in data
 * only for the same media. An exception while attaching leaves the item disabled with an error
 * icon and empty name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    public class TimelineMediaItemViewModel : TimelineItemViewModelBase
    {

        private IMediaSummaryContainer _data;
        private readonly IFindingManager _findingManager;
        private readonly ISiteManager _siteManager;
        private readonly IImageRepository _imageRepository;
        private readonly ILogger _logger;
        /// <summary>
        /// Null until IsEnabled is set; while null, enablement follows the data's load capability.
        /// </summary>
        private bool? _isEnabled;
        private ImageSource _icon;
        private ImageSource _bigIcon;

        /// <summary>
        /// CreationDateTime is fixed here from the first data; later AttachData calls check the
        /// current data against it.
        /// </summary>
        internal TimelineMediaItemViewModel(ILoggerService loggerService, IMediaSummaryContainer data, IFenterixFeatureInfo featureInfo, IFindingManager findingManager, IMediaDescriptorNameResolver mediaDescriptorNameResolver, ISiteManager siteManager, IImageRepository imageRepository) : base(featureInfo, mediaDescriptorNameResolver)
        {
            Assertion.NotNull(data, () => data.Info.Guid);
            _logger = loggerService.GetLogger(GetType());
            _findingManager = findingManager;
            _siteManager = siteManager;
            _imageRepository = imageRepository;
            CreationDateTime = data.Info.CreationTimeStamp;
            AttachData(data);
        }

        public override bool HasDiagnosis
        {
            get { return _findingManager.HasFinding(_data.Info.Id); }
        }

        public IMediaSummaryContainer MediaSummaryContainer
        {
            get
            {
                return _data;
            }
        }

        public override string PreviewImagePath
        {
            get { return _data.Info.PreviewImagePath; }
        }

        public override bool IsEnabled
        {
            get { return _isEnabled ?? _data.GetLoadCapabilityInfo().IsLoadable; }
            // The first assignment is stored without notification; only later changes go through
            // CompareSetRaiseProperty. Example: setting false, then true, raises nothing for the
            // first and a change for the second.
            set
            {
                if (_isEnabled.HasValue)
                    CompareSetRaiseProperty(ref _isEnabled, value, () => IsEnabled);
                else
                    _isEnabled = value;
            }
        }

        public override ImageSource Icon
        {
            // An explicitly set icon wins; otherwise the repository's icon for the media
            // descriptor is looked up on every read.
            get { return _icon ?? _imageRepository.TryGetDescriptorIcon(_data.Info.MediaDescriptor); }
            set { CompareSetRaiseProperty(ref _icon, value, () => Icon); }
        }

        public override ImageSource BigIcon
        {
            get { return _bigIcon ?? _imageRepository.TryGetBigDescriptorIcon(_data.Info.MediaDescriptor); }
            set { CompareSetRaiseProperty(ref _bigIcon, value, () => BigIcon); }
        }

        public override int Key
        {
            get { return _data.Info.Id; }
        }

        public override IEnumerable<AnatomicRegionName> AnatomicRegions
        {
            get
            {
                // Each region string is parsed with the site's FDI dental chart setting and mapped
                // to its logical name; every read builds a new list.
                return
                    _data.Info.AnatomicRegions.Select(it => AnatomicRegion.CreateFromString(it, _siteManager.IsDentalChartFDI))
                        .Select(it => it.LogicalName)
                        .ToList();
            }
        }

        public override DateTime DateTimeToSortBy
        {
            get
            {
                return _data.Info.CreationTimeStamp;
            }
        }

        public IMediaSummaryContainer ToMediaSummary()
        {
            return _data;
        }

        internal bool AttachData(IMediaSummaryContainer data)
        {
            try
            {
                // Replacing data requires the old data to keep the recorded creation time and the
                // new data to carry the same Guid; the first call passes because _data is null.
                Assertion.IsTrue(_data == null || (_data.Info.CreationTimeStamp == CreationDateTime && data.Info.Guid == AttachedDataGuid));
                _data = data;
                AttachedDataGuid = data.Info.Guid;
                IsDeleted = data.Info.IsDeleted;
                IsHidden = data.Info.IsHidden;
                IsOutsourced = data.Info.IsOutsourced;
                // Without a descriptor the data and flags stay attached, but Name and
                // MediaClassification keep their previous values and false is returned.
                if (data.Info.MediaDescriptor == null)
                    return false;
                Name = _mediaDescriptorNameResolver.ShortName(data.Info.MediaDescriptor);
                MediaClassification = data.Info.MediaDescriptor.Classification;
            }
            catch (Exception exception)
            {
                Name = string.Empty;
                Icon = new BitmapImage(new Uri("pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/DeviceError.png"));
                // Reads back through the Icon getter, so BigIcon gets the same error image just
                // set.
                BigIcon = Icon;
                IsEnabled = false;
                _logger.Error("Erroneous media", exception);
                return false;
            }
            return true;
        }
    }
}

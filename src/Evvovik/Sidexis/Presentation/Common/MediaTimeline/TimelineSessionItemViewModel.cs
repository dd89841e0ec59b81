using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    /// <summary>
    /// TimelineItemViewModel for Sessions
    /// </summary>
    public class TimelineSessionItemViewModel : TimelineItemViewModelBase
    {
        /// <summary>
        /// datetime to sort by (fixed)
        /// </summary>
        private DateTime _dateTimeToSortBy;
        
        /// <summary>
        /// Key counter
        /// </summary>
        private static int _keyCounter;

        /// <summary>
        /// Key
        /// </summary>
        private int _key;

        /// <summary>
        /// Session background data
        /// </summary>
        private MediaSessionSummary _mediaSessionSummary;

        /// <summary>
        /// Session icon registrar
        /// </summary>
        private IMediaSessionIconRegistrar _mediaSessionIconRegistrar;

        #region construction

        internal
            TimelineSessionItemViewModel(MediaSessionSummary mediaSessionSummary,
                IFenterixFeatureInfo featureInfo,
                IFindingManager findingManager,
                IMediaDescriptorNameResolver mediaDescriptorNameResolver,
                ISiteManager siteManager,
                IMediaSessionIconRegistrar mediaSessionIconRegistrar) : base(featureInfo, mediaDescriptorNameResolver)
        {
            _mediaSessionIconRegistrar = mediaSessionIconRegistrar;
            _mediaSessionSummary = mediaSessionSummary;
            // The counter is static and shared by all items, so keys keep counting up across
            // rebuilds, e.g. two items built in one refresh get consecutive keys in the order
            // their Key is first read.
            // -1 marks the key as not yet assigned; Key assigns it lazily on first read, so the
            // order of reads, not of construction, decides the number.
            _key = -1;
            InitData();
        }

        #endregion construction

        #region properties
        /// <summary>
        /// Path to .tif Preview Image
        /// </summary>
        public override string PreviewImagePath => _mediaSessionSummary.PreviewFilePath;

        /// <summary>
        /// Instance to get all required information from
        /// </summary>
        public MediaSessionSummary MediaSessionSummary
        {
            get { return _mediaSessionSummary; }
            // Setting the summary raises no change notification, so bound views only see the new
            // data after some other property refreshes.
            set { _mediaSessionSummary = value; }
        }

        /// <summary>
        /// Dict containing Iconpath as key an number as value
        /// </summary>
        public Dictionary<Uri, int> WorkSpaces
        {
            get
            {
                // A new dictionary is built on every read, so bindings never see a shared instance
                // change under them; with no summary or registrar the result is empty rather than
                // null.
                Dictionary<Uri, int> dict = new Dictionary<Uri, int>();
                if (MediaSessionSummary == null || MediaSessionIconRegistrar == null)
                {
                    return dict;
                }

                //add the different icons and count the amount; workspace types that map to the same
                //icon Uri, for example when both fall back to the default icon, share one entry
                foreach (var group in MediaSessionSummary.Workspaces.GroupBy(x => MediaSessionIconRegistrar.GetIconForWorkspaceTypeOrDefault(x.WorkspaceType)))
                {
                    dict.Add(group.Key, group.Count());
                }

                return dict;
            }
        }

        /// <summary>
        /// Session icon registrar
        /// </summary>
        public IMediaSessionIconRegistrar MediaSessionIconRegistrar
        {
            get { return _mediaSessionIconRegistrar; }
            set
            {
                _mediaSessionIconRegistrar = value;
                // WorkSpaces depends on the registrar, so replacing it must notify the binding to
                // rebuild the icon counts.
                RaisePropertyChanged(() => WorkSpaces);
            }
        }


        /// <summary>
        /// Indicates wether the diagnosis is available or not
        /// If the resolve of diagnosis fails
        /// </summary>
        public override bool HasDiagnosis => false;

        /// <summary>
        /// Unique int for each viewmodel, in order to avoid multiple selected Items
        /// </summary>
        public override int Key
        {
            get
            {
                // Assigned once per instance; later reads return the same key even after the
                // static counter moves on.
                if (_key == -1)
                {
                    _key = _keyCounter;
                    _keyCounter++;
                }
                return _key;
            }
        }

        /// <summary>
        /// Sessions are always enabled
        /// </summary>
        public override bool IsEnabled
        {
            get { return true; }
            // ReSharper disable once ValueParameterNotUsed
            set { throw new NotImplementedException(); }
        }


        /// <summary>
        /// Icon - not implementend for other media timeline view model
        /// </summary>
        public override ImageSource Icon
        {
            get { return null; }
            // ReSharper disable once ValueParameterNotUsed
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// BigIcon - not implementend for other media timeline view model
        /// </summary>
        public override ImageSource BigIcon
        {
            get { return null; }
            // ReSharper disable once ValueParameterNotUsed
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// AnatomicRegions - not implementend for other media timeline view model
        /// </summary>
        public override IEnumerable<AnatomicRegionName> AnatomicRegions => new List<AnatomicRegionName>();

        /// <summary>
        /// DateTime to sort items that will not be refreshed (e.g. by changing the current Patient)
        /// </summary>
        public override DateTime DateTimeToSortBy => _dateTimeToSortBy;

        #endregion properties

        /// <summary>
        /// Sets DateTimeToSortBy from CreationTimeStamp to LastModified
        /// </summary>
        public void SetLastModifiedToDateTimeToSortBy()
        {
            // Only the sort date changes; the item stays in whatever day bucket it was put in
            // until the grouping is rebuilt.
            _dateTimeToSortBy = _mediaSessionSummary.LastModified;
            RaisePropertyChanged(() => DateTimeToSortBy);
        }

        /// <summary>
        /// Sets DateTimeToSortBy from LastModified to CreationTimeStamp
        /// </summary>
        public void SetCreationDateTimeToDateTimeToSortBy()
        {
            _dateTimeToSortBy = _mediaSessionSummary.CreationTimeStamp;
            RaisePropertyChanged(() => DateTimeToSortBy);
        }

        #region Data Handling

        /// <summary>
        /// loads a session from MediaSessionSummary
        /// </summary>
        private void InitData()
        {
            // The initial sort date is last modified, regardless of the list's current sort mode;
            // GetFilteredItems overwrites it per mode before grouping.
            _dateTimeToSortBy = this._mediaSessionSummary.LastModified;
            CreationDateTime = this._mediaSessionSummary.CreationTimeStamp;
            // A fresh Guid per item, so it never matches an existing media lock unless the lock
            // pool holds this exact new value.
            AttachedDataGuid = Guid.NewGuid();
            IsDeleted = false;
            IsOutsourced = false;
        }

        #endregion Data Handling

    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Types;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Common contract for every media node in the media tree, including root, parent and children.
    /// </summary>
    public interface IMediaBaseModel : INotifyPropertyChanged, IIdentifyable, IMixinHost, IDisposable
    {
        DateTime CreationTimeStamp { get; set; }
        string Name { get; set; }
        IMediaBaseDescriptorModel MediaDescriptor { get; }
        IAcquisitionInfo AcquisitionInfo { get; }
        IAcquisitionInfoSource AcquisitionInfoSource { get; }
        ClassicRegionCollection ClassicRegions { get; set; }

        /// <summary>
        /// Kept for existing callers; the order is resolved through the tree instead.
        /// </summary>
        [Obsolete("Use 'TryGetOrderFromTree' instead.")]
        IOrderModel Order { get; }

        BitmapSource PreviewImage { get; set; }
        string ImportHash { get; }
        /// <summary>
        /// Used with CalcLoadMemCost to estimate memory before loading.
        /// </summary>
        ulong CalculatedMemorySize { get; }
        int Id { get; }
        bool HasFinding { get; }

        IMediaBaseModelRoot RootNode { get; }
        IMediaBaseModel ParentNode { get; }
        IEnumerable<IMediaBaseModel> ChildNodes { get; }

        /// <summary>
        /// Effective values combine custom and acquired data; the Custom properties hold only user
        /// or API overrides.
        /// </summary>
        double? EffectiveDap { get; }

        /// <summary>
        /// Gets or sets the custom dose area product (DAP) value if set by the user or an external system integration via the API.
        /// If <see cref="IMediaBaseModel.IsAllowedToSetCustomDap"/> returns false, this property is always set to null.
        /// </summary>
        double? CustomDap { get; set; }

        /// <summary>
        /// Determines whether prerequisites for setting a custom DAP are met.
        /// </summary>
        bool IsAllowedToSetCustomDap { get; }

        string EffectiveRegion { get; }
        string EffectiveTakeType { get; }
        string CustomRegion { get; }

        /// <summary>
        /// IsLoaded and IsInitial are settable, so loaders and creators keep them in step with the
        /// data.
        /// </summary>
        bool IsLoaded { get; set; }
        bool IsInitial { get; set; }
        bool IsDisposed { get; }
        
        bool? WasCreatedOnSite { get; }
        
        string FileType { get; }
        string DefaultFileType { get; }
        string FilePath { get; }
        bool IsOutsourced { get; }
        bool IsDeleted { get; }
        bool IsHidden { get; }
        /// <summary>
        /// Null means it is unknown whether the media was reimported.
        /// </summary>
        bool? IsReimport { get; set; }
        string Vendor { get; set; }
        MediaState State { get; }

        void Load();

        /// <summary>
        /// Refreshes the media descriptor cached in the MediaDto.
        /// </summary>
        void RefreshMetadata();

        IEnumerable<MemCostToken> CalcLoadMemCost();
        void Update();
        void RefreshFindingRelatedData();
        void UpdateOnFindingCreatedOrModified();
        void CreateOrRefreshPreviewImage();
        void CreateSnapshotIfNecessary();
        void ReplacePreviewImage(BitmapSource replacementImage);
        void SharpenDescriptorIfPossible();
        void RefreshMediaBaseMetadata();

        void UpdateAnatomicRegions(string updatedAnatomicRegions);
    }
}

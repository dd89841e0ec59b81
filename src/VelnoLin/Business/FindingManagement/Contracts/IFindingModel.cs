/*
 * Describes a finding tied to a media item, carrying its responsible user, title, description,
 * creation time, classic regions, snapshot image and view focus. It raises property change
 * notifications and has an identity through IIdentifyable. ContainsSameDataAs lets a caller
 * compare the model with a FindingDto.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Tools;
using VelnoLin.Tools.Types;
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace VelnoLin.Business.FindingManagement.Contracts
{
    public interface IFindingModel : INotifyPropertyChanged, IIdentifyable
    {
        bool IsTransient { get; }

        IUserModel ResponsibleDoctor { get; set; }

        IMediaBaseModel AssociatedMediaBaseModel { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        DateTime CreationTimeStamp { get; set; }

        ClassicRegionCollection ClassicRegions { get; set; }

        /// <summary>
        /// the bitmap showing the detail of the snapshot
        /// </summary>
        BitmapSource Image { get; set; }

        ViewFocusState ViewFocus { get; set; }

        bool ContainsSameDataAs(FindingDto compareDto);

        /// <summary>
        /// The region is given as a string, and none of the properties listed here exposes it.
        /// </summary>
        void SetAnatomicRegion(string region);
    }
}

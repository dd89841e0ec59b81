/*
 * Abstract import description of one media item and its child items, forming a tree through
 * MediaChildNodes. Subclasses supply anonymity, creation time, descriptor, anatomic region, local
 * patient ID and a registration hint.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
    public interface IMediaHierarchyInfo
    {
        IEnumerable<MediaInfo> MediaChildNodes { get; }
    }

    public abstract class MediaInfo : IMediaHierarchyInfo
    {
        protected MediaInfo(IEnumerable<MediaInfo> mediaChildNodes)
        {
            // The enumerable is stored by reference as given, so later changes to it show through
            // MediaChildNodes.
            MediaChildNodes = mediaChildNodes;
        }

        public IEnumerable<MediaInfo> MediaChildNodes { get; }

        public abstract bool Anonymous { get; }
        public abstract DateTime CreationDateTime { get; }

        public abstract IMediaBaseDescriptorModel MediaDescriptor { get; }

        public abstract ClassicRegionCollection AnatomicRegion { get; }
        public abstract string PatientLocalID { get; }

        public abstract bool IsProbablyNotRegistered { get; }
    }

}

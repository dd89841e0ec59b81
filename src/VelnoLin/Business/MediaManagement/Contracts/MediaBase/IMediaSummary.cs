/*
 * Read-only summary of one stored media element: its identity, place in the media tree, patient
 * and order links, timestamps, state flags, descriptor and regions.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface IMediaSummary
    {
        int Id { get; }
        Guid Guid { get; }

        Guid RootGuid { get; }
        /// <summary>
        /// ParentGuid, PatientGuid and OrderGuid are nullable, unlike RootGuid, so a summary may
        /// have no parent, patient or order link.
        /// </summary>
        Guid? ParentGuid { get; }
        Guid? PatientGuid { get; }
        Guid? OrderGuid { get; }

        string Name { get; }

        bool IsInitial { get; }
        /// <summary>
        /// WasCreatedOnSite is a bool?, so it can be null as well as true or false; IsReimport
        /// below works the same way.
        /// </summary>
        bool? WasCreatedOnSite { get; }

        DateTime CreationTimeStamp { get; }
        DateTime InsertionTimeStamp { get; }

        DateTime? LatestUseDateTime { get; }
        
        string PreviewImagePath { get; }
        string ImportHash { get; }
        bool IsOutsourced { get; }
        bool IsDeleted { get; }
        bool IsHidden { get; }
        bool IsMediaTypeRegistered { get; }
        ClassicRegionCollection AnatomicRegionLight { get; }
        IMediaBaseDescriptorModel MediaDescriptor { get; }
        DateTime? MediaModified { get; }
        
        MediaState State { get; }
   
        bool? IsReimport { get; }

        OutsourcingInfo GetOutsourcingInfo();
        IPatientInfo TryGetPatient();
    }
}

/*
 * Holds a read-only snapshot of one media record, with every value fixed once in the constructor.
 * The six outsourcing values are bundled into a single OutsourcingInfo object rather than exposed
 * one by one. The optional patient object is kept whole: PatientGuid reads through it and
 * TryGetPatient hands it back. IsOutsourced is derived from the outsourcing data rather than
 * stored.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase;

internal class MediaSummary : IMediaSummary
{
    /// <summary>
    /// Optional, since the constructor parameter defaults to null; when absent, PatientGuid and
    /// TryGetPatient both yield null.
    /// </summary>
    private readonly IPatientInfo? _patientInfo;
    /// <summary>
    /// Built once in the constructor from the file path and the outsourcing arguments, and never
    /// replaced afterwards.
    /// </summary>
    private readonly OutsourcingInfo _outsourcingInfo;

    public MediaSummary(
        int id,
        Guid guid,
        Guid rootGuid,
        Guid? parentGuid,
        Guid? orderGuid,
        string name,
        bool isInitial,
        DateTime creationTimeStamp,
        DateTime insertionTimeStamp,
        DateTime? latestUseDateTime,
        string? previewImagePath,
        string? importHash,
        bool isDeleted,
        bool isHidden,
        bool isMediaTypeRegistered,
        ClassicRegionCollection anatomicRegionLight,
        IMediaBaseDescriptorModel? mediaDescriptor,
        string mediaFilePath,
        DateTime? outsourcedDate,
        string? outsourcingType,
        string? outsourcingVolume,
        string? outsourcingLocation,
        string? outsourcedFile,
        bool? wasCreatedOnSite,
        DateTime? mediaModified,
        MediaState mediaState,
        bool? isReimport,
        IPatientInfo? patientInfo = null)
    {
        _patientInfo = patientInfo;
        IsMediaTypeRegistered = isMediaTypeRegistered;

        Id = id;
        Guid = guid;
        RootGuid = rootGuid;
        OrderGuid = orderGuid;
        Name = name;
        IsInitial = isInitial;
        // An empty Guid counts as no parent, so a caller never has to test for both null and
        // Guid.Empty; passing Guid.Empty stores null, while any other value is kept.
        ParentGuid = parentGuid.HasValue && parentGuid != Guid.Empty ? parentGuid : null;
        CreationTimeStamp = creationTimeStamp;
        InsertionTimeStamp = insertionTimeStamp;
        LatestUseDateTime = latestUseDateTime;
        PreviewImagePath = previewImagePath;
        ImportHash = importHash;
        IsDeleted = isDeleted;
        IsHidden = isHidden;
        AnatomicRegionLight = anatomicRegionLight;
        MediaDescriptor = mediaDescriptor;
        WasCreatedOnSite = wasCreatedOnSite;
        MediaModified = mediaModified;
        State = mediaState;
        IsReimport = isReimport;

        _outsourcingInfo = new OutsourcingInfo(
            mediaFilePath,
            outsourcedDate,
            outsourcingType,
            outsourcingVolume,
            outsourcingLocation,
            outsourcedFile);
    }

    public int Id { get; }
    public Guid Guid { get; }
    public Guid RootGuid { get; }
    public Guid? ParentGuid { get; }
    /// <summary>
    /// Null both when no patient info was supplied and when the patient info itself returns a null
    /// Guid.
    /// </summary>
    public Guid? PatientGuid => _patientInfo?.Guid;

    public Guid? OrderGuid { get; }
    public string Name { get; }
    public bool IsInitial { get; }
    public DateTime CreationTimeStamp { get; }
    public DateTime InsertionTimeStamp { get; }
    public DateTime? LatestUseDateTime { get; }
    public string? PreviewImagePath { get; }
    public string? ImportHash { get; }
    /// <summary>
    /// Only the outsourced date decides this: a record with type, volume or location set but a null
    /// date counts as not outsourced.
    /// </summary>
    public bool IsOutsourced => _outsourcingInfo.OutsourcedDate != null;
    public bool IsDeleted { get; }
    public bool? WasCreatedOnSite { get; }
    public bool IsHidden { get; }
    public bool IsMediaTypeRegistered { get; }
    public ClassicRegionCollection AnatomicRegionLight { get; }
    public IMediaBaseDescriptorModel? MediaDescriptor { get; }
    public DateTime? MediaModified { get; }
    public MediaState State { get; }
    public bool? IsReimport { get; }

    /// <summary>
    /// Returns the same instance on every call, not a fresh copy.
    /// </summary>
    public OutsourcingInfo GetOutsourcingInfo() => _outsourcingInfo;

    /// <summary>
    /// Yields null when the summary was built without patient info.
    /// </summary>
    public IPatientInfo? TryGetPatient() => _patientInfo;
}

/*
 * Decorates an IMediaSummary. Each identity, timestamp, state and descriptor member reads through
 * to the wrapped summary on every access, so the values follow that object instead of being copied
 * at construction. Alongside that, the class carries a Lazy<MediaBaseMetadata> that is not
 * evaluated until MediaBaseMetadata is first read, so lists of summaries can be built without
 * loading metadata. Subclasses choose the media kind and may add their own lazy headers, as
 * VolumeMediaSummary does.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public abstract class TypedMediaSummary : IMediaSummary
   {
      private readonly IMediaSummary _mediaSummary;
      /// <summary>
      /// Reading MediaBaseMetadata triggers this Lazy's factory; later reads return the value
      /// already produced.
      /// </summary>
      private readonly Lazy<MediaBaseMetadata> _mediaBaseMetadata;

      protected TypedMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
      {
         _mediaSummary = mediaSummary;
         _mediaBaseMetadata = mediaBaseMetadata;
      }

      public MediaBaseMetadata MediaBaseMetadata => _mediaBaseMetadata.Value;

      public int Id => _mediaSummary.Id;

      public Guid Guid => _mediaSummary.Guid;

      public Guid RootGuid => _mediaSummary.RootGuid;

      public Guid? ParentGuid => _mediaSummary.ParentGuid;

      public Guid? PatientGuid => _mediaSummary.PatientGuid;

      public Guid? OrderGuid => _mediaSummary.OrderGuid;

      public string Name => _mediaSummary.Name;

      public bool IsInitial => _mediaSummary.IsInitial;

      public bool? WasCreatedOnSite => _mediaSummary.WasCreatedOnSite;

      public DateTime CreationTimeStamp => _mediaSummary.CreationTimeStamp;

      public DateTime InsertionTimeStamp => _mediaSummary.InsertionTimeStamp;

      public DateTime? LatestUseDateTime => _mediaSummary.LatestUseDateTime;

      public string PreviewImagePath => _mediaSummary.PreviewImagePath;

      public string ImportHash => _mediaSummary.ImportHash;

      public bool IsOutsourced => _mediaSummary.IsOutsourced;

      public bool IsDeleted => _mediaSummary.IsDeleted;

      public bool IsHidden => _mediaSummary.IsHidden;

      public bool IsMediaTypeRegistered => _mediaSummary.IsMediaTypeRegistered;

      public ClassicRegionCollection AnatomicRegionLight => _mediaSummary.AnatomicRegionLight;

      public IMediaBaseDescriptorModel MediaDescriptor => _mediaSummary.MediaDescriptor;

      public DateTime? MediaModified => _mediaSummary.MediaModified;

      public MediaState State => _mediaSummary.State;

      public bool? IsReimport => _mediaSummary.IsReimport;

      /// <summary>
      /// The base answer is true regardless of the wrapped summary; a subclass may override it to
      /// report otherwise.
      /// </summary>
      public virtual bool IsSupportedByRuntime => true;

      /// <summary>
      /// This is forwarded on each call rather than cached, so every call repeats whatever work the
      /// wrapped summary does.
      /// </summary>
      public OutsourcingInfo GetOutsourcingInfo()
      {
         return _mediaSummary.GetOutsourcingInfo();
      }

      public IPatientInfo TryGetPatient()
      {
         return _mediaSummary.TryGetPatient();
      }
   }
}

/*
 * Types a summary as texture sequence media. Nothing is added: the wrapped IMediaSummary answers
 * every member, and MediaBaseMetadata is created only when first read, through the Lazy passed in
 * here.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;
using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types
{
   public class TextureSequenceMediaSummary : TypedMediaSummary
   {
      public TextureSequenceMediaSummary(IMediaSummary mediaSummary, Lazy<MediaBaseMetadata> mediaBaseMetadata)
          : base(mediaSummary, mediaBaseMetadata)
      {
      }
   }
}

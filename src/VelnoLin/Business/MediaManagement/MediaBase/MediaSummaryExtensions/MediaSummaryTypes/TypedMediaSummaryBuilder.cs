/*
 * Converts untyped media summaries into typed ones. ToTypedMediaSummaries maps each input through
 * Create and copies the results into a list, so every object is constructed during that call.
 * Create chooses a concrete summary class from the descriptor's category, and for scans also from
 * the logical name. Each result receives a lazily built metadata wrapper whose evaluation timing
 * is controlled by the inverse of the caller's lazyMetadata flag. Any category without a case ends
 * in an ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;


namespace VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryTypes
{
   public class TypedMediaSummaryBuilder: ITypedMediaSummaryBuilder
   {
      public TypedMediaSummaryBuilder
      (
         [NotNull] INamespaceRepository namespaceRepository
      )
      {
         namespaceRepository.GetNamespaceFor("FENTERIX.Internal.MediaBaseModel");
      }

      /// <summary>
      /// Creates typed media summaries from non-typed ones at once. Note that it might upset the application as it will try to load all medias metadata at once.
      /// </summary>
      /// <param name="lazyMetadata">if true, does not load medias' media information immediately.</param>
      public IEnumerable<TypedMediaSummary> ToTypedMediaSummaries
      (
         [NotNull] IEnumerable<IMediaSummary> mediaSummaries,
         bool lazyMetadata = true
      )
      {
         // ToList forces every Create call to run here rather than on later enumeration, so an
         // unhandled category throws at this call. With the default lazyMetadata of true, Create
         // receives loadMetadataImmediately as false.
         return

            mediaSummaries
            .Select(mediaSummary => Create(mediaSummary, !lazyMetadata))
            .ToList();
      }

      /// <summary>
      /// Create requires MediaDescriptor to be non-null. Each branch wraps the unchanged input
      /// summary together with lazily produced metadata.
      /// </summary>
      private TypedMediaSummary Create
      (
         [NotNull] IMediaSummary mediaSummary,
         bool loadMetadataImmediately
      )
      {
         // The category alone selects the summary type; the logical name is consulted only in the
         // Scan branch.
         MediaCategory type = mediaSummary.MediaDescriptor.Category;
         string name = mediaSummary.MediaDescriptor.LogicalName;
         
         switch (type)
         {
            case MediaCategory.RasterImage :
            {
               // Raster images and volumes are the only categories that receive a second lazy
               // header value alongside the metadata.
               return new RasterImageMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately),
                  new Lazy<object>(() => default(RasterImageHeader)).EvaluateWhen(loadMetadataImmediately));
            }

            case MediaCategory.Scan :
               // Names are compared with case-sensitive ordinal equality, so "fs.scan" or a null
               // name falls through to GenericScanMediaSummary.
               if (name == "XRay2D.Scan")
               {
                  return new XRay2DScanMediaSummary(mediaSummary,
                     new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));
               } 

               else if (name == "FS.Scan")
               {
                  return new FsScanMediaSummary(mediaSummary,
                     new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));
               }

               else if (name == "XRay3D.Scan")
               {
                  return new XRay3DScanMediaSummary(mediaSummary,
                     new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));
               }

               else
               {
                  return new GenericScanMediaSummary(mediaSummary,
                     new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));
               }

            case MediaCategory.Volume :
               return new VolumeMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately),
                  new Lazy<VolumeHeader>(() => default(VolumeHeader)).EvaluateWhen(loadMetadataImmediately));

            case MediaCategory.Mesh :
               return new MeshMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));

            case MediaCategory.TextureSequence :
               return new TextureSequenceMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));

            case MediaCategory.Surface :
               return new SurfaceMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));

            case MediaCategory.CADCAM :
            {
               var metadata = new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately);

               return new CadCamCaseMediaSummary
               (
                  mediaSummary,
                  metadata
               );
            }

            case MediaCategory.Extension :
               return new ExtensionMediaSummary(mediaSummary,
                  new Lazy<MediaBaseMetadata>(() => new MediaBaseMetadata()).EvaluateWhen(loadMetadataImmediately));
         }

         // This line is reached only for a MediaCategory value with no case above, because every
         // case returns. Since ToTypedMediaSummaries materializes its list, a single such item
         // aborts the whole conversion.
         throw new ArgumentOutOfRangeException();
      }
   }
}

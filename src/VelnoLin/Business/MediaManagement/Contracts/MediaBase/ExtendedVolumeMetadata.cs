namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   /// <summary>
   /// Input metadata that extends the <see cref="VolumeMetadata.Data"/>.
   /// <para/>
   /// More data can be included through the use of <see cref="VolumeMetadata.Data"/>.<see cref="VelnoLin.Tools.TypeMapping.MetaObject.Add"/>. This metadata
   /// can then be read by calling <see cref="VolumeHeader.Volume3dHeaderData"/>.<see cref="VelnoLin.Tools.TypeMapping.MetaObject.TryGet(string, out dynamic)"/>.
   /// </summary>
   public class ExtendedVolumeMetadata
   {
      /// <summary>
      /// The adjustment is created up front so GrayscaleAdjustment is never null right after
      /// construction.
      /// </summary>
      public ExtendedVolumeMetadata()
      {
         GrayscaleAdjustment = new GrayscaleAdjustment();
      }

      public GrayscaleAdjustment GrayscaleAdjustment { get; set; }
   }
}

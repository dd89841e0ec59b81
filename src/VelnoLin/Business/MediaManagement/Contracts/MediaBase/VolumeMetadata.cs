/*
 * Wraps a MetaObject as the data bag of volume metadata.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   public class VolumeMetadata
   {
      public MetaObject Data { get; set; }
   }
}

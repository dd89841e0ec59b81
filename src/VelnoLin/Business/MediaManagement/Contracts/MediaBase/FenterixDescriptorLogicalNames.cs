/*
 * Holds scan-related descriptor names, both plain roots like "Scan" and dotted ones like
 * "XRay3D.Volume". The protected constructor blocks direct instances but lets
 * DescriptorLogicalNames derive from this class and expose these same constants.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   /// <summary>
   /// Collection idea: Provide logical names of special DICOM-vs-syngo.via types
   /// </summary>
   public class FenterixDescriptorLogicalNames
   {
      public const string Scan = "Scan";
      public const string XRay2D_Scan = "XRay2D.Scan";
      public const string XRay3D_Scan = "XRay3D.Scan";
      public const string XRay3D_Volume = "XRay3D.Volume";
      public const string FS_Scan = "FS.Scan";
      public const string FS_Projection = "FS.Projection";
      public const string FS_Surface = "FS.Surface";
      public const string FS_TextureSequence = "FS.TextureSequence";
      public const string FS_Mesh = "FS.Mesh";

      protected FenterixDescriptorLogicalNames()
      {
      }
   }
}

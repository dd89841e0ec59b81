/*
 * Holds string constants that name media descriptor kinds as dot-separated paths. Each path runs
 * from a general root such as "XRay2D" to a more specific leaf such as "XRay2D.Intraoral.Endo",
 * and the constants are grouped in regions by model type. Because the class derives from
 * FenterixDescriptorLogicalNames, both its own constants and the inherited scan names can be read
 * through this one class.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   /// <summary>
   /// Being sealed with a private constructor, this class can be neither instantiated nor
   /// subclassed, so it serves only as a holder of names. Since the members are const, callers
   /// compile the string values into their own code, so a changed value reaches them only after
   /// they are rebuilt.
   /// </summary>
   public sealed class DescriptorLogicalNames : FenterixDescriptorLogicalNames
   {
      #region VolumeModel                                            

      /// <summary>
      /// Every more specific name below extends a shorter one by one more dot segment, so the value
      /// itself shows where a name sits in the hierarchy.
      /// </summary>
      public const string XRay3D_Projection = "XRay3D.Projection";

      public const string XRay3D_Projection_Panorama = "XRay3D.Projection.Panorama";
      public const string XRay3D_Projection_Panorama_TDI = "XRay3D.Projection.Panorama.TDI";

      public const string XRay3D_Projection_Transversal = "XRay3D.Projection.Transversal";
      public const string XRay3D_Projection_Longitudinal = "XRay3D.Projection.Longitudinal";

      public const string XRay3D_Projection_Axial = "XRay3D.Projection.Axial";
      public const string XRay3D_Projection_Coronal = "XRay3D.Projection.Coronal";
      public const string XRay3D_Projection_Sagittal = "XRay3D.Projection.Sagittal";

      public const string XRay3D_Projection_Lateral = "XRay3D.Projection.Lateral";
      public const string XRay3D_Projection_AP = "XRay3D.Projection.AP";
      public const string XRay3D_Projection_PA = "XRay3D.Projection.PA";

      /// <summary>
      /// Unlike its neighbours, this value sits under "XRay3D.Volume", the same prefix as the
      /// inherited XRay3D_Volume, and not under "XRay3D.Projection".
      /// </summary>
      public const string XRay3D_3rdParty = "XRay3D.Volume.3rdParty";

      #endregion VolumeModel                                         
      #region RasterImageModel                                       

      public const string XRay2D_Intraoral = "XRay2D.Intraoral";
      public const string XRay2D_Intraoral_Endo = "XRay2D.Intraoral.Endo";
      public const string XRay2D_Intraoral_Bitewing = "XRay2D.Intraoral.Bitewing";
      public const string XRay2D_Intraoral_PhotoStatus = "XRay2D.Intraoral.PhotoStatus";

      /// <summary>
      /// XRayParamsExtensions.GetPanoramaLogicalName appends ".P1", ".P2" or ".P10", and possibly
      /// "_C" or "_A", to this value. Names such as "XRay2D.Extraoral.Panorama.P1_C" are therefore
      /// built at run time and have no constant here.
      /// </summary>
      public const string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";
      public const string XRay2D_Extraoral_Projection = "XRay2D.Extraoral.Projection";
      public const string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";
      public const string XRay2D_Extraoral_Transversal = "XRay2D.Extraoral.Transversal";

      /// <summary>
      /// supposed to be used for all that do not belong to a specific item
      /// </summary>
      public const string XRay2D = "XRay2D";

      public const string Image2D_Intraoral = "Image2D.Intraoral";
      public const string Image2D_Intraoral_PhotoStatus = "Image2D.Intraoral.PhotoStatus";
      /// <summary>
      /// The value is spelled "CADCAM" in capitals while the member name uses "Cadcam", so compare
      /// against the value, not the member name.
      /// </summary>
      public const string Image2D_Intraoral_Cadcam = "Image2D.Intraoral.CADCAM";

      public const string Image2D_Extraoral = "Image2D.Extraoral";
      public const string Image2D_Extraoral_PhotoStatus = "Image2D.Extraoral.PhotoStatus";

      /// <summary>
      /// supposed to be used for all that do not belong to a specific item
      /// </summary>
      public const string Image2D = "Image2D";

      public const string Image2D_ColorPhoto = "Image2D.ColorPhoto";

      #endregion RasterImageModel
      #region MeshModel                                              

      public const string Mesh_Implant = "Mesh.Implant";
      public const string Mesh_Intraoral = "Mesh.Intraoral";

      #endregion MeshModel                                           
      #region CadCamCaseModel                                        

      public const string CADCAM_CadCamCase = "CADCAM.CadCamCase";
      public const string CADCAM_CadCamCase_Cerec = "CADCAM.CadCamCase.Cerec";

      public const string CADCAM_Surface = "CADCAM.Surface";
      public const string CADCAM_TextureSequence = "CADCAM.TextureSequence";

      #endregion CadCamCaseModel                                     
      #region ExtensionModel                                         

      public const string FF_Scan = "FF.Scan";

      #endregion ExtensionModel                                      
      #region ViewsetModel                                          

      /// <summary>
      /// Viewset names put "Viewset." in front of an existing media root, for example
      /// "Viewset.XRay2D.Intraoral".
      /// </summary>
      public const string Viewset = "Viewset";
      public const string Viewset_XRay2D_Intraoral = "Viewset.XRay2D.Intraoral";
      public const string Viewset_XRay2D_Extraoral = "Viewset.XRay2D.Extraoral";
      public const string Viewset_XRay3D_Extraoral = "Viewset.XRay3D.Extraoral";
      public const string Viewset_Image2D = "Viewset.Image2D";
      /// <summary>
      /// These last four values are single-segment roots with no dots.
      /// </summary>
      public const string Image = "Image";
      public const string Photo = "Photo";
      public const string XRay = "XRay";
      public const string XRay3D = "XRay3D";

      #endregion ViewsetModel                                          

      private DescriptorLogicalNames()
      {
      }
   }
}

/*
 * Declares the media formats and the logical descriptor names as string constants. The names form
 * dot-separated hierarchies under a few roots: Scan, XRay2D, XRay3D and Image2D.
 */
using System.Linq;

namespace Evvovik.Api.AppServices.V5.Types.Media
{
    /// <summary>
    /// Member names are lower-case, and preview is 0, so an unset format reads as preview.
    /// </summary>
    public enum MediaFormat
    {
        // .png image file
        preview,
        // .png image file with additional filters applied (equal to content in archive)
        png,
        filteredpng,
        // .jpg image file
        jpg,
        // .tiff image file (typically Archive only)
        tiff,
        // proprietary format for volume data in DICOM archive
        genericvolume
    }

    /// <summary>
    /// Being const, these strings are compiled into any assembly that uses them, so changing a
    /// value needs those assemblies rebuilt. Many names extend a shorter one by a segment; for
    /// example, XRay3D.Projection.Panorama.TDI extends XRay3D.Projection.Panorama, which extends
    /// XRay3D.Projection.
    /// </summary>
    public static class DescriptorLogicalNames
    {
        public const string Scan = "Scan";

        /// <summary>
        /// Both scan names end in Scan, but they sit under different roots.
        /// </summary>
        public const string XRay2D_Scan = "XRay2D.Scan";
        public const string XRay3D_Scan = "XRay3D.Scan";

        public const string XRay3D_Volume = "XRay3D.Volume";

        // Panorama
        public const string XRay3D_Projection = "XRay3D.Projection";
        /// <summary>
        /// Adding one more segment to this name gives the TDI variant below it.
        /// </summary>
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
        /// Each Intraoral and Extraoral name below begins with this root plus a dot.
        /// </summary>
        public const string XRay2D = "XRay2D";
        public const string XRay2D_Intraoral = "XRay2D.Intraoral";
        public const string XRay2D_Intraoral_Endo = "XRay2D.Intraoral.Endo";
        public const string XRay2D_Intraoral_Bitewing = "XRay2D.Intraoral.Bitewing";
        public const string XRay2D_Intraoral_PhotoStatus = "XRay2D.Intraoral.PhotoStatus";

        public const string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";
        public const string XRay2D_Extraoral_Projection = "XRay2D.Extraoral.Projection";
        public const string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";
        public const string XRay2D_Extraoral_Transversal = "XRay2D.Extraoral.Transversal";


        /// <summary>
        /// Image2D is a root separate from XRay2D, and every Image2D name below extends it.
        /// </summary>
        public const string Image2D = "Image2D";

        // 2D images from 2nd Gen servers (CompleteCeph CompletePanorama)
        public const string Image2D_ColorPhoto = "Image2D.ColorPhoto";
        public const string Image2D_Intraoral = "Image2D.Intraoral";
        public const string Image2D_Intraoral_PhotoStatus = "Image2D.Intraoral.PhotoStatus";
        /// <summary>
        /// The segment is upper-case CADCAM while the member is Cadcam. Default .NET string
        /// comparison is case-sensitive, so a match must use the constant's exact casing.
        /// </summary>
        public const string Image2D_Intraoral_Cadcam = "Image2D.Intraoral.CADCAM";
        public const string Image2D_Extraoral = "Image2D.Extraoral";
        public const string Image2D_Extraoral_PhotoStatus = "Image2D.Extraoral.PhotoStatus";
    }
}

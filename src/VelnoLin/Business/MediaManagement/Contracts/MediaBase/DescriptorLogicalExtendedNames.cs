/*
 * Holds string constants for logical extended descriptor names, each a dot-separated path starting
 * with XRay3D or XRay2D. Each value equals its constant name with underscores between path
 * segments turned into dots, while an underscore inside the last segment is kept;
 * XRay2D_Extraoral_Panorama_P1_A becomes XRay2D.Extraoral.Panorama.P1_A. Because these are const
 * fields, their values are compiled into the code that uses them, so a changed value only reaches
 * other assemblies after they are rebuilt.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public static class DescriptorLogicalExtendedNames
    {
        /// <summary>
        /// Fifteen main-volume names share the prefix XRay3D.MainVolume and differ only in the
        /// suffix after the final dot.
        /// </summary>
        public const string XRay3D_MainVolume_VO1 = "XRay3D.MainVolume.VO1";
        public const string XRay3D_MainVolume_VO2 = "XRay3D.MainVolume.VO2";
        public const string XRay3D_MainVolume_VO4 = "XRay3D.MainVolume.VO4";
        public const string XRay3D_MainVolume_VO5 = "XRay3D.MainVolume.VO5";
        public const string XRay3D_MainVolume_VOG = "XRay3D.MainVolume.VOG";
        public const string XRay3D_MainVolume_VO11 = "XRay3D.MainVolume.VO11";
        public const string XRay3D_MainVolume_VO12 = "XRay3D.MainVolume.VO12";
        public const string XRay3D_MainVolume_VO13 = "XRay3D.MainVolume.VO13";
        public const string XRay3D_MainVolume_VO14 = "XRay3D.MainVolume.VO14";
        public const string XRay3D_MainVolume_VO15 = "XRay3D.MainVolume.VO15";
        public const string XRay3D_MainVolume_VO21 = "XRay3D.MainVolume.VO21";
        public const string XRay3D_MainVolume_VO22 = "XRay3D.MainVolume.VO22";
        public const string XRay3D_MainVolume_VO23 = "XRay3D.MainVolume.VO23";
        public const string XRay3D_MainVolume_VO24 = "XRay3D.MainVolume.VO24";
        public const string XRay3D_MainVolume_VO25 = "XRay3D.MainVolume.VO25";
        /// <summary>
        /// Base panorama name; each panorama constant below extends it by exactly one more segment.
        /// </summary>
        public const string XRay2D_Extraoral_Panorama = "XRay2D.Extraoral.Panorama";
        public const string XRay2D_Extraoral_Panorama_P1 = "XRay2D.Extraoral.Panorama.P1";
        /// <summary>
        /// The _A and _C suffixes stay inside the last segment, so P1, P1_A and P1_C are three
        /// separate names under the same Panorama prefix.
        /// </summary>
        public const string XRay2D_Extraoral_Panorama_P1_A = "XRay2D.Extraoral.Panorama.P1_A";
        public const string XRay2D_Extraoral_Panorama_P1_C = "XRay2D.Extraoral.Panorama.P1_C";
        public const string XRay2D_Extraoral_Panorama_P2 = "XRay2D.Extraoral.Panorama.P2";
        public const string XRay2D_Extraoral_Panorama_P2_A = "XRay2D.Extraoral.Panorama.P2_A";
        public const string XRay2D_Extraoral_Panorama_P2_C = "XRay2D.Extraoral.Panorama.P2_C";
        public const string XRay2D_Extraoral_Panorama_P10 = "XRay2D.Extraoral.Panorama.P10";
        public const string XRay2D_Extraoral_Panorama_P10_A = "XRay2D.Extraoral.Panorama.P10_A";
        public const string XRay2D_Extraoral_Panorama_P10_C = "XRay2D.Extraoral.Panorama.P10_C";
        public const string XRay2D_Extraoral_Panorama_P12 = "XRay2D.Extraoral.Panorama.P12";
        public const string XRay2D_Extraoral_Panorama_P20 = "XRay2D.Extraoral.Panorama.P20";
        public const string XRay2D_Extraoral_Panorama_BW1 = "XRay2D.Extraoral.Panorama.BW1";
        public const string XRay2D_Extraoral_Panorama_BW2 = "XRay2D.Extraoral.Panorama.BW2";
        public const string XRay2D_Extraoral_Panorama_BW10 = "XRay2D.Extraoral.Panorama.BW10";
        /// <summary>
        /// Each TMJ entry is one final segment, so TMJ1A1 is not nested under TMJ11 or any other
        /// constant.
        /// </summary>
        public const string XRay2D_Extraoral_Panorama_TMJ11 = "XRay2D.Extraoral.Panorama.TMJ11";
        public const string XRay2D_Extraoral_Panorama_TMJ1A1 = "XRay2D.Extraoral.Panorama.TMJ1A1";
        public const string XRay2D_Extraoral_Panorama_TMJ21 = "XRay2D.Extraoral.Panorama.TMJ21";
        public const string XRay2D_Extraoral_Panorama_TMJ2A1 = "XRay2D.Extraoral.Panorama.TMJ2A1";
        public const string XRay2D_Extraoral_Panorama_TMJ3 = "XRay2D.Extraoral.Panorama.TMJ3";
        public const string XRay2D_Extraoral_Panorama_TMJ4 = "XRay2D.Extraoral.Panorama.TMJ4";
        public const string XRay2D_Extraoral_Panorama_TMJ5 = "XRay2D.Extraoral.Panorama.TMJ5";
        public const string XRay2D_Extraoral_Panorama_TMJ6 = "XRay2D.Extraoral.Panorama.TMJ6";
        /// <summary>
        /// S1 to S4 and MS1 follow the same one-segment pattern under Panorama.
        /// </summary>
        public const string XRay2D_Extraoral_Panorama_S1 = "XRay2D.Extraoral.Panorama.S1";
        public const string XRay2D_Extraoral_Panorama_S2 = "XRay2D.Extraoral.Panorama.S2";
        public const string XRay2D_Extraoral_Panorama_S3 = "XRay2D.Extraoral.Panorama.S3";
        public const string XRay2D_Extraoral_Panorama_S4 = "XRay2D.Extraoral.Panorama.S4";
        public const string XRay2D_Extraoral_Panorama_MS1 = "XRay2D.Extraoral.Panorama.MS1";
        /// <summary>
        /// Base ceph name; the C1 to C4 entries below each add one segment to it.
        /// </summary>
        public const string XRay2D_Extraoral_Ceph = "XRay2D.Extraoral.Ceph";
        public const string XRay2D_Extraoral_Ceph_C1 = "XRay2D.Extraoral.Ceph.C1";
        public const string XRay2D_Extraoral_Ceph_C2 = "XRay2D.Extraoral.Ceph.C2";
        public const string XRay2D_Extraoral_Ceph_C3 = "XRay2D.Extraoral.Ceph.C3";
        /// <summary>
        /// C3_F keeps its underscore like the panorama _A and _C names, giving
        /// XRay2D.Extraoral.Ceph.C3_F.
        /// </summary>
        public const string XRay2D_Extraoral_Ceph_C3_F = "XRay2D.Extraoral.Ceph.C3_F";
        public const string XRay2D_Extraoral_Ceph_C4 = "XRay2D.Extraoral.Ceph.C4";
    }
}

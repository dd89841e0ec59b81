namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Enumerates the Scintillator types
    /// </summary>
    public enum P2K_SCINTILLATOR_TYP : long
    {
        /// <summary>
        /// The numeric values are persisted and exchanged identifiers, so existing entries must
        /// keep their numbers. Comments name the modality each scintillator is used for.
        /// </summary>
        SCI_NO_ENTRY = 0,
        SCI_PC_1 = 1,       // Pan thin
        SCI_PC_2 = 2,       // Pan thick
        SCI_PC_3 = 3,       // Ceph
        SCI_PC_4 = 4,       // Wide Ceph
        SCI_PC_5 = 5,       // TMJ
        SCI_TSA_1 = 6,      // Pan
        SCI_TSA_2 = 7,      // Ceph
        SCI_TSA_3 = 8,      // TMJ
        SCI_TSA_4 = 9,      // TFFSF
        SCI_TSA_5 = 10,     // TFFSF
        SCI_PC_6 = 11,      // TFFSF (Hamamatsu)
        SCI_PC_7 = 12,      // TFFSF Pano (Hamamatsu)
        SCI_PC_8 = 13,      // FS 140 Low (Ajat, Hamamatsu)
        SCI_PC_9 = 14,      // FS 140 High (Ajat, Hamamatsu)
        SCI_PC_10 = 15,     // 3D (Hamamatsu)
        /// <summary>
        /// This is a count and loop bound, equal to the highest real value plus 1. New entries must
        /// go before it, and it must be incremented when they are added.
        /// </summary>
        SCI_LAST = 16,      // KEEP THIS AS THE LAST ENTRY !
    }
}

namespace Evvovik.SidexisXGStub.RenbeDex
{
    /// <summary>
    /// Provides constant strings that specifies the types of NG objects.
    /// </summary>
    public static class NGTypeID
    {
        /// <summary>Indicates a corrected raw composite component object.</summary>
        public const string NGTYPEID_CORRECTED_RAW = "{C45CDEF0-48FE-4516-89A7-000000000001}";
        
        /// <summary>
        /// Indicates a volume composite component object. Use 
        /// NGTYPEID_VOLUME_SLICE instead to address this component.
        /// </summary>
        public const string NGTYPEID_VOLUME = "{C45CDEF0-48FE-4516-89A7-000000000002}";
        
        /// <summary>Indicates a raw composite component object.</summary>
        public const string NGTYPEID_RAW = "{C45CDEF0-48FE-4516-89A7-000000000004}";

        /// <summary>Indicates a projections composite component object.</summary>
        public const string NGTYPEID_PROJECTIONS = "{C45CDEF0-48FE-4516-89A7-000000000005}";

        /// <summary>Indicates a corrected raw image imaging component / property object.</summary>
        public const string NGTYPEID_CORRECTED_RAW_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000011}";
        
        /// <summary>
        /// Indicates a volume slice component object, created e.g. by 3D in 
        /// case of Panorama + Cephalo exams
        /// </summary>
        public const string NGTYPEID_VOLUME_SLICE = "{C45CDEF0-48FE-4516-89A7-000000000012}";

        /// <summary>Indicates a reconstruction property object</summary>
        public const string NGTYPEID_REP = "{C45CDEF0-48FE-4516-89A7-000000000013}";

        /// <summary>Indicates a raw image property object</summary>
        public const string NGTYPEID_RAW_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000014}";
        
        /// <summary>Indicates a projection component object</summary>
        public const string NGTYPEID_PROJECTION = "{C45CDEF0-48FE-4516-89A7-000000000015}";

        /// <summary>Indicates a voxelmap property object, used to store scatter correction masks</summary>
        public const string NGTYPEID_VOXELMAP = "{D6BA5EEA-DD2E-44F0-9C56-2F89BE7B7006}";

        /// <summary>Indicates an image property object</summary>
        public const string NGTYPEID_IMAGE = "{C45CDEF0-48FE-4516-89A7-000000000050}";

        /// <summary>Indicates a 2D raw data property object</summary>
        public const string NGTYPEID_2D_RAW     = "{99513B1B-565A-45D4-9F9A-BCD2A6E2DB58}";

        /// <summary>Indicates a 'Centerlines' imaging property object.
        /// The property value is a list of blobs needed to compute the
        /// arch curve in Panorama+Ceph Reconstructions.</summary>
        public const string NGTYPEID_BLOBS      = "{C45CDEF0-48FE-4516-89A7-000000000051}";

        /// <summary>Indicates mesh component object typically used for facescan exams.</summary>
        public const string NGTYPEID_MESH = "{441e66d9-8687-416c-8782-970f13c5128a}";

        /// <summary>Indicates texture component object typically used for facescan exams.</summary>
        public const string NGTYPEID_TEXTURESEQUENCE = "{b98b83c0-e34e-4114-96af-f8acf30f36cf}";

        /// <summary>Indicates a facescan surface property object.</summary>
        public const string NGTYPEID_SURFACE = "{702db5a3-8d92-49d0-9e8a-395ba6ace88e}";

        /// <summary>Indicates a facescan's scan property object.</summary>
        public const string NGTYPEID_FS_SCAN = "{8efe7304-0618-4a5f-bb2f-9c4a83d6a937}";

        /// <summary>Indicates an unknown object. </summary>
        public const string NGTYPEID_UNKNOWN    = "{92093306-1B47-45CB-836F-B0E3A86A0B15}";
        
        /// <summary>Indicates a raw composite surface component object.</summary>
        public const string NGTYPEID_FS_SURFACE_COMP_OBJ = "{A506ED7C-2A79-4EC6-9D63-39C2736A3D2D}";

        /// <summary>Indicates a raw composite texture component jpg object.</summary>
        public const string NGTYPEID_FS_TEXTURE_COMP_JPG = "{A98D6A65-4383-4A7B-9748-AADA1794C089}";

        /// <summary>
        /// Indicates patient examination data elements, e.g. between app.Servers("NGTockPatExam") instances.
        /// Only supported by E2d.
        /// </summary>
        public const string NGTYPEID_S4_MEDICALDATA = "{2a3da1d3-1d30-4ee0-a722-70850b164add}";
    }
}

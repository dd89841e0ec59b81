namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// Provides string constants used for special down/-uploads when communicating with <see cref="NetNG.NgConnectNG"/>.
	/// </summary>
    public static class NgSpecialNames
    {
        /// <summary>
        /// The exam name for face scans.
        /// </summary>
        public const string FaceScan_ExamName = "Facescan";

        /// <summary>
        /// The facescan exam property name that is used to reference the associated exam.
        /// </summary>
        public const string FaceScan_PropName_AssociatedWith = "AssociatedWith";

        /// <summary>
        /// The facescan exam property name to store the initial exam's width.
        /// </summary>
        public const string FaceScan_PropName_InitialExamWidth = "InitialExamWidth";

        /// <summary>
        /// The facescan exam property name to store the initial exam's height.
        /// </summary>
        public const string FaceScan_PropName_InitialExamHeight = "InitialExamHeight";

        /// <summary>
        /// The facescan projection name.
        /// </summary>
        public const string FaceScan_ProjectionName = "Facescan";

        /// <summary>
        /// The dvt projection name.
        /// </summary>
        public const string DVT_ProjectionName = "DVT";

        /// <summary>
        /// The facescan exam property name holding a bitmap representation of the initial exam.
        /// </summary>
        public const string FaceScan_PropName_ContainsScreenShot = "ContainsScreenShot";

        /// <summary>
        /// The facescan initial component name.
        /// </summary>
        public const string FaceScan_InitialName = "FaceScan_Initial";

        /// <summary>
        /// The facescan texture component name.
        /// </summary>
        public const string TextureComponentName = "FS.TextureComp_000";

        /// <summary>
        /// The facescan texture composite name.
        /// </summary>
        public const string TextureCompositeName = "FS.TextureSequence";

        /// <summary>
        /// The facescan mesh component name.
        /// </summary>
        public const string MeshComponentName = "FS.MeshComp_000";

        /// <summary>
        /// The facescan mesh composite name.
        /// </summary>
        public const string MeshCompositeName = "FS.Mesh";

        /// <summary>
        /// the facescan RescueDBRef composite name
        /// </summary>
        public const string RescueDBRefCompositeName = "NGRescueDBRef";

        /// <summary>
        /// The S4MedicalData composite name. Used to communicate DBRef, VersionID and
        /// PatExamID between app.Servers("NGTockXray") instances.
        /// </summary>
        public const string S4MedicalDataCompositeName = "S4MedicalData";
    }
}

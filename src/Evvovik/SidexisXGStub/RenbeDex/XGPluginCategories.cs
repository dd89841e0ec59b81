namespace Evvovik.SidexisXGStub.RenbeDex
{
	/// <summary>
	/// When implementing XGPlugins, you have to specify the plugin category where it belongs to.
	/// You can use the following categories to specify the programs place inside the main menue.<br />
	/// See <b>PlugInCategories.HTML</b> in the E2d program directory for futher help about plugin categories.
	/// </summary>
	public static class XGPluginCategories
	{
        /// <summary>Examples, the void plugin</summary>
		public const string Void				= "Void";
        /// <summary>Program menues - programs that does not deal with examinations</summary>
		public const string Program				= "Program";
        /// <summary>Image creation programs like: E2d.Films or E2d.Lithography</summary>
		public const string ImageCreationProgramXray = "ImageCreation/Program/X-ray";
        /// <summary>Programs that export examinations</summary>
		public const string ExamExport			= "Exam/Export";
		/// <summary>Programs that only export one file (for example Vixwin, Dimaxis)</summary>
		public const string ExamExportSingleFile = "Exam/Export/SingleFile";
        /// <summary>Programs that import examinations</summary>
		public const string ExamImport			= "Exam/Import";
        /// <summary>Programs that are able to print examinations</summary>
		public const string ExamPrint			= "Exam/Print";
		/// <summary>Programs that export images or protocols</summary>
		public const string ImageExport			= "Image/Export";
		/// <summary>Programs that export only one file (for example Bitmap)</summary>
		public const string ImageExportSingleFile = "Image/Export/SingleFile";
		/// <summary>Programs that import images</summary>
		public const string ImageImport			= "Image/Import";
        /// <summary>Programs that are able to print images</summary>
		public const string ImagePrint			= "Image/Print";
	}
}

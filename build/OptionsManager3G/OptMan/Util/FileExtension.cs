namespace SIDEXISNG.OptMan.Util
{
    /// <summary>
    ///     Used to give access to .ini and .xml-file extensions for exporting and loading
    /// </summary>
    public static class FileExtension
    {
        #region Const

        /// <summary>
        ///     File-Extension for ini files
        /// </summary>
        public const string IniFile = ".ini";

        /// <summary>
        ///     File-Extension for xml files
        /// </summary>
        public const string XmlFile = ".xml";

        #endregion
    }
}

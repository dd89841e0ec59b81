namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Holds the GUID strings of four plugins as constants, which are copied into any assembly that
    /// uses them.
    /// </summary>
    public static class PluginGuids
    {
        public const string XG3D = "F1E0BA7A-2700-4087-AD4C-E9CF7C41D1C3";
        public const string OPXG = "D00A07DC-7AED-11D7-BB6F-00E0292C9AA8";
        public const string GALILEOS = "BBDACF49-3A13-4494-AB47-AC92A7C69E29";
        /// <summary>
        /// This GUID is lower-case while the others are upper-case, so a case-sensitive comparison
        /// with an upper-case form will not match it.
        /// </summary>
        public const string OPSL = "b7b71f75-f771-4f72-8294-ec5f260abaec";
    }
}

namespace Evvovik.Api.Planning.V3.Configuration
{
    using VelnoLin.Infrastructure.Core.Assertions;

    /// <summary>
    ///     Encapsulates help information for various users of the Plan and Treat API.
    /// </summary>
    public sealed class HelpInfo
    {
        /// <summary>
        ///     Factory function for getting a HelpInfo object that should result in not showing help at all.
        /// </summary>
        public static HelpInfo DontShowHelp()
        {
            // Leaves HelpFileName null, which is the "no help" marker.
            return new HelpInfo();
        }

        /// <summary>
        ///     Factory function for getting a HelpInfo object that should result in showing help.
        /// </summary>
        public static HelpInfo ShowHelp(string helpFileName)
        {
            // Blank names are rejected here, so a non-null HelpFileName always means help should
            // be shown.
            Assertion.NotNullOrWhiteSpace(helpFileName, () => helpFileName);
            return new HelpInfo(helpFileName);
        }

        #region Constructors and Destructors

        /// <summary>
        ///     Constructor for the help info class. A null help file name results in help not being shown.
        /// </summary>
        private HelpInfo(string helpFileName = null)
        {
            // The only place HelpFileName is set; each factory passes either null or a non-blank
            // name.
            HelpFileName = helpFileName;
        }

        #endregion Constructors and Destructors

        #region Properties

        /// <summary>
        ///     The file name of the help file. If null, WPF application help should not be displayed by the export management of
        ///     the Plan and Treat client.
        /// </summary>
        internal string HelpFileName { get; private set; }

        #endregion Properties
    }
}

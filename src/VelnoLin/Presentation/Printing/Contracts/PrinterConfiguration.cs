using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Presentation.Printing.Contracts
{
    /// <summary>
    /// Contains general print configuration information that is unique to each user.
    /// </summary>
    public class PrinterConfiguration : IVersionableConfiguration
    {
        // Used to identify this type so that we don't try to load a different user configuration file with the same name, but different structure into it
        private const string INITIAL_TYPE_NAME_FOR_TYPE_IDENTIFICATION = "PrinterConfiguration";

        /// <summary>
        /// Lets us identify different types of user configurations.
        /// </summary>
        public string TypeIdentifier => INITIAL_TYPE_NAME_FOR_TYPE_IDENTIFICATION;

        /// <summary>
        /// Gets or sets the last used printer name.
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// Gets or sets the last user selected page orientation.
        /// </summary>
        public PageOrientation PageOrientation { get; set; }

        /// <summary>
        /// Gets or sets the last used page size.
        /// </summary>
        public string PaperSizeName { get; set; }
    }
}

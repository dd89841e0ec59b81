using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// Declare major version changes here
    /// This way previous config versions can be converted into the new version
    /// To convert this type of config back and forth a convert class has to be implemented
    /// </summary>
    public class SlidaConfiguration : IVersionableConfiguration
    {
        public string Receiver { get; set; }

        public string MailboxFile { get; set; }
        
        public bool SingleOrderAccept { get; set; }

        public bool AcceptOrdersAfterPatientLogin { get; set; }

        public bool OrdersCanBeAcceptedHere { get; set; }

        /// <summary>
        /// A string value; this type does not check it against any known encoding.
        /// </summary>
        public string EncodingPage { get; set; }

        /// <summary>
        /// Name of the type. Changing the name some day will cause type loading exceptions while deserializing data.
        /// So don't change it, even when renaming the type.
        /// </summary>
        public string TypeIdentifier => "SlidaConfiguration";
    }
}

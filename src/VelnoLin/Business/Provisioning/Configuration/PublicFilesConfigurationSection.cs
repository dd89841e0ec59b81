using System.Configuration;
using System.Text;

namespace VelnoLin.Business.Provisioning.Configuration
{
    /// <summary>
    /// Config section for configuring what files should be put in the public folder in the Operation web service
    /// </summary>
    public class PublicFilesConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Static access to the singleton instance of the Setting file.
        /// </summary>
        public static readonly PublicFilesConfigurationSection Settings = (PublicFilesConfigurationSection)ConfigurationManager.GetSection("PublicFiles");

        /// <summary>
        /// List of files that should be put in the public folder in the Operation web service
        /// </summary>
        [ConfigurationProperty("PublicFilesList", IsRequired = false)]
        public FileList PublicFilesList
        {
            get
            {
                // Null when the value is not a FileList, so callers must check it before use.
                return this["PublicFilesList"] as FileList;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Joining a one-element array adds no separators; the text inside the brackets comes
            // entirely from FileList.ToString, and a null list gives empty brackets.
            return sb.Append("PublicFilesList [" + string.Join(";", new[] { PublicFilesList?.ToString() }) + "],")
                .ToString();
        }
    }
}

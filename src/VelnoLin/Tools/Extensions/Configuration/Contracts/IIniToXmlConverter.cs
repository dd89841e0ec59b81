namespace VelnoLin.Tools.Extensions.Configuration.Contracts
{
    using System.Xml;

    /// <summary>
    /// The interface for <see cref="IniToXmlConverter"/> responsible for converting INI file to XML format.
    /// </summary>
    public interface IIniToXmlConverter
    {
        /// <summary>
        /// Converts an <see cref="string"/> into <see cref="XmlDocument"/> using INI data.
        /// </summary>
        /// <param name="iniFileName">Full path to an INI file with the configuration data.</param>
        /// <returns>New instance of <see cref="XmlDocument"/> containing the converted data from .INI file.</returns>
        XmlDocument Convert(string iniFileName);
    }
}

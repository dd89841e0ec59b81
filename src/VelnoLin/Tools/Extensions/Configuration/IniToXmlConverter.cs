/*
 * Reads an INI file through the Win32 profile APIs and rebuilds it as an XmlDocument. The document
 * has a configuration root, one section element per INI section and one setting element per key
 * line. Section names and each section's contents are fetched into growing byte buffers, decoded
 * with the ANSI code page and split on null characters. Any exception discards the document, logs
 * the stack trace and makes Convert return null.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions.Configuration.Contracts;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace VelnoLin.Tools.Extensions.Configuration
{
    public class IniToXmlConverter : IIniToXmlConverter
    {
        /// <summary>
        /// This field is static and is set only by the first constructor call. Every instance
        /// therefore logs through the logger obtained from the first ILoggerService passed in.
        /// </summary>
        static ILogger _logger;

        public IniToXmlConverter(ILoggerService loggerService)
        {
            Assertion.NotNull(loggerService, () => loggerService);

            if (_logger == null)
                _logger = loggerService.GetLogger(GetType());
        }

        public XmlDocument Convert(string iniFileName)
        {
            int chunkSize = 1024;
            byte[] buffer;
            string strBuff;
            XmlDocument xmlDoc = null;
            XmlDeclaration xmlDec;
            XmlElement rootElement = null;

            try
            {
                // GetPrivateProfileSectionNames returns nSize minus 2 when the names do not fit.
                // The buffer doubles (1024, 2048, 4096, and so on) until the returned length
                // differs from that value.
                while (true)
                {
                    buffer = new byte[chunkSize];
                    int bufLen = GetPrivateProfileSectionNames(buffer, chunkSize, iniFileName);

                    if (bufLen != chunkSize - 2)
                        break;

                    chunkSize *= 2;
                }

                // The buffer holds names separated by null bytes, followed by trailing zero
                // padding; splitting turns that padding into empty tokens.
                strBuff = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetString(buffer);

                xmlDoc = new XmlDocument();
                xmlDec = xmlDoc.CreateXmlDeclaration("1.0", null, null);
                xmlDoc.AppendChild(xmlDec);

                rootElement = xmlDoc.CreateElement("configuration");
                xmlDoc.AppendChild(rootElement);

                // A default char is '\0', so this array splits the text on the null separators
                // that the API writes.
                char[] delimiter = new char[1];

                int index = 0;
                string section = GetToken(strBuff, delimiter, index);
                // An empty token ends the loop; the double null after the last name produces one.
                while (section.Length > 0)
                {
                    XmlElement xmlSect = xmlDoc.CreateElement("section");
                    xmlSect.SetAttribute("name", section);
                    rootElement.AppendChild(xmlSect);

                    chunkSize = 1024;
                    while (true)
                    {
                        buffer = new byte[chunkSize];
                        int len = GetPrivateProfileSection(section, buffer, chunkSize, iniFileName);

                        // Any length of at least chunkSize minus 2 is treated as possibly
                        // truncated, and the call is retried with a doubled buffer.
                        if (len < chunkSize - 2)
                            break;

                        chunkSize *= 2;
                    }

                    string strSect = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage).GetString(buffer);

                    int lineIndex = 0;
                    string line = GetToken(strSect, delimiter, lineIndex);
                    while (line.Length > 0)
                    {
                        char[] nameValueSeparator = new char[1];
                        nameValueSeparator[0] = '=';
                        string name = GetToken(line, nameValueSeparator, 0);

                        string value;
                        // The value is everything after the first '='. For example, "a=b=c" gives
                        // name a and value b=c, while "a=" or a line with no '=' gives an empty
                        // value.
                        if (line.Length <= name.Length + 1)
                            value = string.Empty;
                        else
                            value = line.Substring(name.Length + 1);

                        XmlElement settingElement = xmlDoc.CreateElement("setting");
                        settingElement.SetAttribute("name", name);
                        settingElement.SetAttribute("value", value);

                        xmlSect.AppendChild(settingElement);

                        line = GetToken(strSect, delimiter, ++lineIndex);
                    }

                    section = GetToken(strBuff, delimiter, ++index);
                }
            }
            catch (Exception ex)
            {
                xmlDoc = null;

                _logger.Error("Error while converting ini file. " + ex.StackTrace);
            }

            return xmlDoc;
        }

        /// <summary>
        /// Splits the whole text on every call and returns the token at intIndex, or an empty
        /// string when intIndex is past the last token.
        /// </summary>
        private static string GetToken(object strText, object delimiter, int intIndex)
        {
            string token = string.Empty;
            string[] tokens = ((string)strText).Split((char[])delimiter);

            if (tokens.GetUpperBound(0) >= intIndex)
                token = tokens[intIndex];

            return token;
        }

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionNamesA")]
        static extern int GetPrivateProfileSectionNames([MarshalAs(UnmanagedType.LPArray)] byte[] lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileSectionA")]
        static extern int GetPrivateProfileSection(string lpAppName, [MarshalAs(UnmanagedType.LPArray)] byte[] lpReturnedString, int nSize, string lpFileName);
    }
}

using System;
using System.IO;

namespace VelnoLin.Tools.Documents
{
    public static class IniDocumentExtensions
    {
        /// <summary>
        /// Disposing the reader also closes the caller's stream. The reader's default encoding is
        /// used, not the ANSI code page that Load(string) uses.
        /// </summary>
        public static IniDocument LoadIniDocument(this Stream stream)
        {
            StreamReader streamReader = null;
            try
            {
                streamReader = new StreamReader(stream);
                var document = new IniDocument();
                    
                document.Load(streamReader);
                return document;
            }
            finally
            {
                streamReader?.Dispose();
            }
        }

        /// <summary>
        /// Reads a single INI value.
        /// </summary>
        /// <param name="iniDocument"></param>
        /// <param name="sectionName"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string ReadSingleValue(this IniDocument iniDocument, string sectionName, string keyName)
        {
            var section = iniDocument.FindSection(sectionName);
            // The exception message is the parameter name, not a description of the missing
            // section.
            if (section == null) throw new ArgumentException(nameof(sectionName));
            var key = section.GetValue(keyName);
            // A missing key reports the key parameter name; an existing key with an empty value is
            // returned as is.
            if (key == null) throw new ArgumentException(nameof(keyName));
            return key;
        }

        /// <summary>
        /// Reads an entire INI section.
        /// </summary>
        /// <param name="iniDocument"></param>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public static string ReadCompleteSection(this IniDocument iniDocument, string sectionName)
        {
            var section = iniDocument.FindSection(sectionName);
            if (section == null) throw new ArgumentException(nameof(sectionName));
            return section.GetAllValues();
        }

        /// <summary>
        /// Writes a single value to an INI document.
        /// </summary>
        /// <param name="iniDocument"></param>
        /// <param name="sectionName"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void WriteSingleValue(this IniDocument iniDocument, string sectionName, string key, string value)
        {
            var section = iniDocument.FindSection(sectionName);
            if (section == null)
            {
                // A missing section is created and appended at the end, so the next Save writes it
                // last.
                section = new IniSection(sectionName);
                iniDocument.Add(section);
            }

            section.SetValue(key, value);
        }

        /// <summary>
        /// Writes an entire INI section.
        /// </summary>
        /// <param name="iniDocument"></param>
        /// <param name="sectionName"></param>
        /// <param name="concatenatedSection"></param>
        public static void WriteCompleteSection(this IniDocument iniDocument, string sectionName, string concatenatedSection)
        {
            var section = iniDocument.FindSection(sectionName);
            if (section == null)
            {
                section = new IniSection(sectionName);
                iniDocument.Add(section);
            }
            // The section is created first when needed, so the write always has a target.
            section.WriteAllValue(concatenatedSection);
        }

        /// <summary>
        /// Removes an entire INI section.
        /// </summary>
        /// <param name="iniDocument"></param>
        /// <param name="sectionName"></param>
        public static void RemoveCompleteSection(this IniDocument iniDocument, string sectionName)
        {
            // Removing a section that is not there does nothing, so this may be called repeatedly.
            var section = iniDocument.FindSection(sectionName);
            if (section != null)
                iniDocument.Remove(section);
        }
    }
}

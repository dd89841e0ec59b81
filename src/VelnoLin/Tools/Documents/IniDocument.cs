using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using VelnoLin.Tools.Equality;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Documents
{
    /// <summary>
    /// Class to represent an INI file
    /// </summary>
    public class IniDocument
    {
        /// <summary>
        /// Sections keep their insertion order, which is also the order Save writes them in.
        /// </summary>
        readonly List<IniSection> _entries;

        /// <summary>
        /// Public property
        /// </summary>
        public IniSection[] Sections => _entries.ToArray();

        /// <summary>
        /// Public property
        /// </summary>
        public string[] SectionNames => Sections.Select(iniSection => iniSection.Name).ToArray();

        /// <summary>
        /// Add a section to the INI file
        /// </summary>
        /// <param name="section">The section to add</param>
        public void Add(IniSection section)
        {
            _entries.Add(section);
        }

        /// <summary>
        /// Remove a section from the INI file
        /// </summary>
        /// <param name="section">The section instance to remove</param>
        public void Remove(IniSection section)
        {
            _entries.Remove(section);
        }

        /// <summary>
        /// Replace a section in the INI file
        /// </summary>
        /// <param name="section">The section instance to replace</param>
        /// <param name="replaceBySection">The new section that replaces</param>
        public void Replace(IniSection section, IniSection replaceBySection)
        {
            // IndexOf matches by equality rather than by name, so a different section object with
            // the same name is not found.
            var index = _entries.IndexOf(section);
            if (index == -1) throw new FenterixElementNotFoundException(section.Name);
            _entries[index] = replaceBySection;
        }

        /// <summary>
        /// Reads until the stream ends; any line that does not start a section is discarded, so
        /// text before the first section is lost.
        /// </summary>
        public void Load(StreamReader reader)
        {
            while (!reader.EndOfStream)
            {
                var section = IniSection.Build(reader);
                // Skipping one line when no section is built stops the loop from spinning on the
                // same unreadable line.
                if (section != null) _entries.Add(section);
                else reader.ReadLine();
            }
        }

        /// <summary>
        /// Loads a INI file
        /// </summary>
        /// <param name="filePath">The path at which the INI file is saved</param>
        public void Load(string filePath)
        {
            StreamReader reader = null;
            try
            {
                // The user's ANSI code page is used, not UTF-8, so a file saved under one regional
                // setting may read differently under another.
                var encoding = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage);
                reader = new StreamReader(File.Open(filePath, FileMode.Open, FileAccess.Read), encoding);
                Load(reader);
            }
            finally
            {
                reader?.Dispose();
            }
        }

        /// <summary>
        /// Disposing the writer also closes the stream passed in, so the caller cannot use it
        /// afterward.
        /// </summary>
        public void Save(Stream stream)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(stream);
                var sections = Sections;
                for (var i = 0; i < sections.Length; i++)
                {
                    sections[i].Save(writer);
                    // A blank line follows every section, including the last.
                    writer.WriteLine();
                }
            }
            finally
            {
                writer?.Dispose();
            }
        }

        /// <summary>
        /// Saves the INI file in the specified <see cref="StreamWriter"/>.
        /// </summary>
        /// <param name="writer">Where to save the INI file</param>
        public void Save(StreamWriter writer)
        {
            // Unlike the Stream overload, this leaves the writer open for the caller to flush and
            // dispose.
            var sections = Sections;
            for (var i = 0; i < sections.Length; i++)
            {
                sections[i].Save(writer);
                writer.WriteLine();
            }
        }

        /// <summary>
        /// Saves the INI file at the specified path.
        /// </summary>
        /// <param name="filePath">Path at which to save the file</param>
        public void Save(string filePath)
        {
            StreamWriter writer = null;
            try
            {
                var encoding = Encoding.GetEncoding(CultureInfo.CurrentUICulture.TextInfo.ANSICodePage);
                // FileMode.Create truncates an existing file before writing.
                writer = new StreamWriter(File.Open(filePath, FileMode.Create, FileAccess.ReadWrite), encoding);
                Save(writer);
            }
            finally
            {
                writer?.Dispose();
            }
        }

        /// <summary>
        /// Find a section by name in the INI file
        /// </summary>
        /// <param name="section">The name of the section to find</param>
        /// <returns>The <see cref="IniSection"/> instance which name is section</returns>
        public IniSection FindSection(string section)
        {
            // SingleOrDefault throws when two sections share a name ignoring case, and returns
            // null when none match.
            return _entries.SingleOrDefault(iniSection => iniSection.Name.EqualsCaseInsensitive(section));
        }

        /// <summary>
        /// Creates a new <see cref="IniDocument"/> instance
        /// </summary>
        public IniDocument()
        {
            _entries = new List<IniSection>();
        }
    }
}

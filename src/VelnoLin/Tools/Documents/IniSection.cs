using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Tools.Equality;

namespace VelnoLin.Tools.Documents;

public sealed class IniSection
{
    private readonly Dictionary<string, string> _entries;
    private string _sectionName;

    /// <summary>
    /// Create a new INI section.
    /// </summary>
    /// <param name="sectionName">The name of this section.</param>
    public IniSection(string sectionName)
    {
        _entries = new Dictionary<string, string>(new InvariantStringComparer());
        Name = sectionName;
    }

    /// <summary>
    /// The internal name of this section.
    /// </summary>
    public string Name
    {
        get => _sectionName;
        private set => _sectionName = value;
    }

    /// <summary>
    /// Get the value from an internal key.
    /// </summary>
    public string GetValue(string key)
    {
        return !_entries.ContainsKey(key) ? null : _entries[key];
    }

    /// <summary>
    /// Set the value of an internal key.
    /// </summary>
    public void SetValue(string key, string value)
    {
        if (_entries.ContainsKey(key))
            _entries[key] = value;
        else
            _entries.Add(key, value);
    }

    /// <summary>
    /// Get all section values in string format.
    /// </summary>
    public string GetAllValues()
    {
        if (!_entries.Any())
            return string.Empty;

        // The guard above is needed because Aggregate without a seed throws on an empty sequence.
        return _entries.Select(keyValuePair => keyValuePair.Key + "=" + keyValuePair.Value).Aggregate((l, r) => l + "\n" + r);
    }

    /// <summary>
    /// Write a blob of string as this section.
    /// Keys that already exist in the section are overwritten.
    /// </summary>
    /// <param name="keyValueBlob">The exact same string you would get from <see cref="GetAllValues"/></param>
    public void WriteAllValue(string keyValueBlob)
    {
        var newEntries = keyValueBlob.Split('\n').Select(keyValue =>
        {
            var sanitized = keyValue.Split(new[] { '=' }, 2);

            // A line with no '=' is skipped. Only the first '=' splits, so a value containing '=' is
            // loaded here, as in Build. An empty blob gives one empty line, which is skipped.
            if (sanitized.Length != 2)
                return (KeyValuePair<string, string>?)null;

            return new KeyValuePair<string, string>(sanitized[0], sanitized[1]);

        });

        foreach (var entry in newEntries)
        {
            if (entry is null)
                continue;

            SetValue(entry.Value.Key, entry.Value.Value);
        }
    }

    /// <summary>
    /// Build an INI section from the current position of a reader.
    /// </summary>
    internal static IniSection Build(StreamReader reader)
    {
        if (!IsSection(reader))
            return null;

        // Trim removes every leading and trailing bracket, so "[[a]]" becomes "a".
        var section = new IniSection(reader.ReadLine().Trim('[', ']'));

        while (true)
        {
            // The peek happens before any read, so the next section's header stays unread and a
            // later Build call can start from it.
            if (IsSection(reader))
                return section;

            if (reader.EndOfStream)
                return section;

            var line = reader.ReadLine();

            // Lines without '=' are dropped, including comments and blank lines.
            if (!IsKeyValuePair(line))
                continue;

            var kv = GetKeyValuePair(line);
            section.SetValue(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// Save this section to some <see cref="StreamWriter"/>.
    /// </summary>
    internal void Save(StreamWriter writer)
    {
        writer.WriteLine("[" + Name + "]");

        // Entries are written in dictionary enumeration order, which may differ from the read
        // order.
        foreach (var entry in _entries)
            writer.WriteLine(entry.Key + "=" + entry.Value);
    }

    /// <summary>
    /// Peek returns -1 at end of stream, so this is false there.
    /// </summary>
    private static bool IsSection(StreamReader s) => s.Peek() == '[';

    private static bool IsKeyValuePair(string s) => s.IndexOf('=') > -1;

    private static KeyValuePair<string, string> GetKeyValuePair(string s)
    {
        if (!IsKeyValuePair(s))
            throw new ArgumentException(nameof(s));

        // Splits at the first '=' only, so any later '=' stays in the value. For "a=b=c":
        // valueIndex 2, valueLength 3, keyLength 1, giving key "a" and value "b=c".
        var valueIndex = s.IndexOf('=') + 1;
        var valueLength = s.Length - valueIndex;
        // This equals the index of '=', so the key is everything before it and may be empty.
        var keyLength = s.Length - valueLength - 1;

        var key = s.Substring(0, keyLength);
        var value = s.Substring(valueIndex, valueLength);

        return new KeyValuePair<string, string>(key, value);
    }
}

/*
 * Reads metadata about the running program once, in the static constructor, and exposes it through
 * static properties with private setters. Most values come from attributes on the entry assembly
 * via GetApplicationAttributes, each with a fallback when the attribute is absent. BuildDate comes
 * from GetBuildDateTime, which reads the link timestamp from the PE/COFF header of the entry
 * assembly's file on disk and converts it to local time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VelnoLin.Tools;

/// <summary>
/// Extract meta/property information about an application.
/// </summary>
public class ApplicationInfo
{
    /// <summary>
    /// The program's title.
    /// </summary>
    public static string? Title
    {
        get => title;
        private set => title = value;
    }

    private static string? title;

    /// <summary>
    /// The program's product/display name.
    /// </summary>
    public static string? Product
    {
        get => product;
        private set => product = value;
    }

    private static string? product;

    /// <summary>
    /// The program's version.
    /// </summary>
    public static Version? Version
    {
        get => version;
        private set => version = value;
    }

    private static Version? version;

    /// <summary>
    /// The program's company.
    /// </summary>
    public static string? Company
    {
        get => company;
        private set => company = value;
    }

    private static string? company;

    /// <summary>
    /// The program's copyrights.
    /// </summary>
    public static string? Copyright
    {
        get => copyright;
        private set => copyright = value;
    }

    private static string? copyright;

    /// <summary>
    /// The program's description.
    /// </summary>
    public static string? Description
    {
        get => description;
        private set => description = value;
    }

    private static string? description;

    /// <summary>
    /// The program's build date.
    /// </summary>
    public static DateTime BuildDate
    {
        get => buildDate;
        private set => buildDate = value;
    }

    private static DateTime buildDate;

    /// <summary>
    /// Runs before any static member is first used, so every property is filled before callers can
    /// read it.
    /// </summary>
    static ApplicationInfo()
    {
        // When the entry assembly has no title attribute, the title is the executing assembly's
        // file name without its extension.
        Title = GetApplicationAttributes<AssemblyTitleAttribute, string>(a => a.Title, Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase!));
        Product = GetApplicationAttributes<AssemblyProductAttribute, string>(a => a.Product, string.Empty);
        Version = GetApplicationAttributes<AssemblyFileVersionAttribute, Version?>(a => Version.Parse(a.Version));
        Copyright = GetApplicationAttributes<AssemblyCopyrightAttribute, string>(a => a.Copyright, string.Empty);
        Company = GetApplicationAttributes<AssemblyCompanyAttribute, string>(a => a.Company, string.Empty);
        Description = GetApplicationAttributes<AssemblyDescriptionAttribute, string>(a => a.Description, string.Empty);

        BuildDate = GetBuildDateTime(Assembly.GetEntryAssembly()!);
    }

    protected static TResult? GetApplicationAttributes<TAssemblyAttribute, TResult>(Func<TAssemblyAttribute, TResult?> attributeResultValue, TResult? defaultValue = default)
        where TAssemblyAttribute : class
    {
        // Only the first matching attribute is used, and inherited attributes are not searched.
        var attribute = (TAssemblyAttribute?)Assembly.GetEntryAssembly()!.GetCustomAttributes(typeof(TAssemblyAttribute), false).FirstOrDefault();

        // The selector runs only when the attribute exists; otherwise the caller's default is
        // returned unchanged.
        return attribute == null
            ? defaultValue
            : attributeResultValue(attribute);
    }

    private static DateTime GetBuildDateTime(object assembly)
    {
        var location = ((Assembly)assembly).Location;

        // Returns DateTime's default value when the file at Location does not exist.
        if (!File.Exists(location))
            return default;

        // Sized to hold the whole header struct, and at least 4 bytes so the offset at 0x3C can be
        // read into it.
        var buf = new byte[Math.Max(Marshal.SizeOf(typeof(ImageFileHeader)), 4)];

        using (var stream = new FileStream(location, FileMode.Open, FileAccess.Read))
        {
            // In the PE format, offset 0x3C holds the 32-bit position of the "PE\0\0" signature.
            stream.Position = 0x3C;

            stream.Read(buf, 0, 4);

            stream.Position = BitConverter.ToUInt32(buf, 0);

            // Skips the 4-byte signature, so the next read starts at the COFF file header.
            stream.Read(buf, 0, 4);

            stream.Read(buf, 0, buf.Length);
        }

        // Pinned so its address stays fixed while PtrToStructure copies from it.
        var bufHandle = GCHandle.Alloc(buf, GCHandleType.Pinned);

        try
        {
            var header = (ImageFileHeader)Marshal.PtrToStructure(bufHandle.AddrOfPinnedObject(), typeof(ImageFileHeader));

            // TimeDateStamp counts seconds since 1970-01-01; for example, 86400 gives 1970-01-02
            // 00:00.
            var result = new DateTime(1970, 1, 1) + new TimeSpan(header.TimeDateStamp * TimeSpan.TicksPerSecond);

            return TimeZone.CurrentTimeZone.ToLocalTime(result);
        }
        finally
        {
            bufHandle.Free();
        }
    }

    /// <summary>
    /// The fields follow the COFF header's order and widths (2+2+4+4+4+2+2 = 20 bytes), which puts
    /// TimeDateStamp at byte offset 4.
    /// </summary>
    private struct ImageFileHeader
    {
        public ushort Machine { readonly get; private set; }
        public ushort NumberOfSections { readonly get; private set; }
        public uint TimeDateStamp { readonly get; private set; }
        public uint PointerToSymbolTable { readonly get; private set; }
        public uint NumberOfSymbols { readonly get; private set; }
        public ushort SizeOfOptionalHeader { readonly get; private set; }
        public ushort Characteristics { readonly get; private set; }
    }
}

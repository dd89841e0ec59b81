/*
 * Turns Windows shell icons into WPF ImageSource objects through P/Invoke into shell32, comctl32
 * and user32, and reads shell file type names. Fixed icons are pulled from a module by index.
 * Icons for a given path come from SHGetFileInfo. A static dictionary shared by GetFolderImage and
 * the three path-based getters caches results under one of three kinds of key: the full path, the
 * lowercase extension, or "!!!" for plain folders. Each native icon handle is converted to a
 * bitmap first and destroyed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Presentation.Controls.OpenDialog.Utilities
{
    internal static class FileInfoHelper
    {
        /// <summary>
        /// The cache lives for the whole process and is never pruned. Values can be null, because a
        /// failed conversion is cached like any other result.
        /// </summary>
        private static IDictionary<string, ImageSource> _cache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// Constants mirror the Windows SDK values FILE_ATTRIBUTE_*, SHGFI_* and ILD_TRANSPARENT,
        /// and they are combined as bit flags in the calls below.
        /// </summary>
        internal class Win32
        {
            public const UInt32 FileAttributeNormal = 0x00000080;
            public const UInt32 FileAttributeDirectory = 0x00000010;
            public const UInt32 ShgfiTypename = 0x000000400;
            public const UInt32 ShgfiUsefileattributes = 0x000000010;

            internal const uint ShgfiSysiconindex = 0x004000;
            internal const int IldTransparent = 0x00000001;
            internal const uint ShgfiIcon = 0x000000100;
            internal const uint ShgfiLargeicon = 0x000000000;
            internal const uint ShgfiSmallicon = 0x000000001;

            [DllImport("shell32.dll")]
            internal static extern IntPtr SHGetFileInfo(
                string pszPath,
                uint dwFileAttributes,
                ref Shfileinfo psfi,
                uint cbSizeFileInfo,
                uint uFlags);

            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            internal static extern int ExtractIconEx(string stExeFileName, int nIconIndex,
                                                     ref IntPtr phiconLarge, ref IntPtr phiconSmall, int nIcons);

            [DllImport("comctl32.dll", SetLastError = true)]
            internal static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

            [DllImport("user32.dll")]
            internal static extern bool DestroyIcon(IntPtr hIcon);
        }

        /// <summary>
        /// Mirrors the native SHFILEINFO layout. Field order and the fixed string sizes (260 and 80
        /// characters) must match it, or marshaling reads the wrong bytes.
        /// </summary>
        internal struct Shfileinfo
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// The fixed-icon getters differ only in module and icon index, both passed straight
        /// through to GetImage(string, int, bool).
        /// </summary>
        internal static ImageSource GetComputerImage(bool large)
        {
            return GetImage("shell32.dll", 15, large);
        }

        internal static ImageSource GetFavoritesImage(bool large)
        {
            return GetImage("shell32.dll", 43, large);
        }

        internal static ImageSource GetFolderImage(bool large)
        {
            // "!!!" is the same key the directory branches of the path-based getters use, so
            // whichever of them runs first fills the folder icon for all of them.
            if (_cache.ContainsKey("!!!"))
            {
                return _cache["!!!"];
            }

            var img = GetImage("shell32.dll", 4, large);
            _cache.Add("!!!", img);

            return img;
        }

        internal static ImageSource GetNetworkNeighborhoodImage(bool large)
        {
            return GetImage("shell32.dll", 17, large);
        }

        internal static ImageSource GetWarningImage(bool large)
        {
            return GetImage("user32.dll", 1, large);
        }

        internal static ImageSource GetQuestionImage(bool large)
        {
            return GetImage("user32.dll", 2, large);
        }

        internal static ImageSource GetErrorImage(bool large)
        {
            return GetImage("user32.dll", 3, large);
        }

        internal static ImageSource GetInformationImage(bool large)
        {
            return GetImage("user32.dll", 4, large);
        }

        internal static ImageSource GetLibrariesImage(bool large)
        {
            return GetImage("imageres.dll", 202, large);
        }

        /// <summary>
        /// ExtractIconEx with a count of 1 fills both a large and a small handle for the one index.
        /// Only the requested size is converted, but both handles are destroyed. If extraction
        /// fails, a handle stays IntPtr.Zero, the conversion throws, and the result is null.
        /// </summary>
        private static ImageSource GetImage(string file, int index, bool large)
        {
            IntPtr hLargeIcon = IntPtr.Zero;
            IntPtr hSmallIcon = IntPtr.Zero;
            Win32.ExtractIconEx(file, index, ref hLargeIcon, ref hSmallIcon, 1);

            ImageSource img;
            if (large)
            {
                img = GetImage(hLargeIcon);
            }
            else
            {
                img = GetImage(hSmallIcon);
            }

            // Destroying must come after conversion, since the bitmap is built from the live
            // handle.
            Win32.DestroyIcon(hLargeIcon);
            Win32.DestroyIcon(hSmallIcon);

            return img;
        }

        /// <summary>
        /// With useCache, the lookup order is exact path, then extension, then the shared folder
        /// icon for real directories. For example, once "C:\a\x.txt" has been resolved, any later
        /// ".txt" file is served from the ".txt" entry without a shell call. File.GetAttributes
        /// throws for a missing path, so uncached lookups require the path to exist.
        /// </summary>
        internal static ImageSource GetSmallImage(string filename, bool useCache)
        {
            var ext = Path.GetExtension(filename).ToLower();

            Shfileinfo info;
            if (useCache)
            {
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                else if (_cache.ContainsKey(ext))
                {
                    return _cache[ext];
                }
                else if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory &&
                         !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    else
                    {
                        var img = GetFolderImage(false);
                        _cache["!!!"] = img;

                        return img;
                    }
                }
            }

            // With the normal-file attribute and SHGFI_USEFILEATTRIBUTES, the shell picks the icon
            // from the name alone without opening the file.
            info = new Shfileinfo();
            var res = Win32.SHGetFileInfo(filename, Win32.FileAttributeNormal, ref info,
                                          (uint) Marshal.SizeOf(info),
                                          Win32.ShgfiIcon | Win32.ShgfiUsefileattributes | Win32.ShgfiSmallicon);
            // The returned hIcon is owned by the caller, so it is destroyed right after
            // conversion.
            var iconImage = GetImage(info.hIcon);
            Win32.DestroyIcon(info.hIcon);

            if (useCache)
            {
                // Executables, icon files and shortcuts carry their own per-file icons, and all
                // extensionless names would collide on the "" key, so these are cached by full
                // path; all other files share one entry per extension.
                if (ext == ".exe" || ext == ".ico" || ext == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, iconImage);
                }
                else
                {
                    _cache.Add(ext, iconImage);
                }
            }

            return iconImage;
        }

        /// <summary>
        /// Same lookup and caching steps as GetSmallImage, but asks the shell for the large icon.
        /// </summary>
        internal static ImageSource GetLargeImage(string filename, bool useCache)
        {
            var ext = Path.GetExtension(filename).ToLower();

            Shfileinfo info;
            if (useCache)
            {
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                else if (_cache.ContainsKey(ext))
                {
                    return _cache[ext];
                }
                else if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory &&
                         !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    else
                    {
                        var img = GetFolderImage(false);
                        _cache["!!!"] = img;

                        return img;
                    }
                }
            }

            info = new Shfileinfo();
            var res = Win32.SHGetFileInfo(filename, Win32.FileAttributeNormal, ref info,
                                          (uint) Marshal.SizeOf(info),
                                          Win32.ShgfiIcon | Win32.ShgfiUsefileattributes | Win32.ShgfiLargeicon);
            var iconImage = GetImage(info.hIcon);
            Win32.DestroyIcon(info.hIcon);

            if (useCache)
            {
                if (ext == ".exe" || ext == ".ico" || ext == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, iconImage);
                }
                else
                {
                    _cache.Add(ext, iconImage);
                }
            }

            return iconImage;
        }

        /// <summary>
        /// Icon.FromHandle wraps the handle without taking ownership, so the caller must still
        /// destroy it. Any exception, including one from a zero handle, yields null instead of
        /// propagating.
        /// </summary>
        private static ImageSource GetImage(IntPtr hIcon)
        {
            try
            {
                return Imaging.CreateBitmapSourceFromHIcon(System.Drawing.Icon.FromHandle(hIcon).Handle, System.Windows.Int32Rect.Empty,
                                                           BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same cache steps as GetSmallImage, but the icon comes from the system image list:
        /// SHGetFileInfo with SHGFI_SYSICONINDEX returns the list handle and sets iIcon to the
        /// entry's index.
        /// </summary>
        internal static ImageSource GetImage(string filename, bool useCache)
        {
            var ext = Path.GetExtension(filename).ToLower();

            Shfileinfo info;
            if (useCache)
            {
                if (_cache.ContainsKey(filename))
                {
                    return _cache[filename];
                }
                else if (_cache.ContainsKey(ext))
                {
                    return _cache[ext];
                }
                else if ((File.GetAttributes(filename) & FileAttributes.Directory) == FileAttributes.Directory &&
                         !ShortcutHelper.IsShortcut(filename))
                {
                    if (_cache.ContainsKey("!!!"))
                    {
                        return _cache["!!!"];
                    }
                    else
                    {
                        var img = GetFolderImage(false);
                        _cache["!!!"] = img;

                        return img;
                    }
                }
            }

            info = new Shfileinfo();
            var systemImageList = Win32.SHGetFileInfo(filename, Win32.FileAttributeNormal, ref info,
                                          (uint) Marshal.SizeOf(info),
                                          Win32.ShgfiSysiconindex | Win32.ShgfiUsefileattributes |
                                          Win32.ShgfiSmallicon);
            // ImageList_GetIcon creates a new icon from the list entry, drawn with a transparent
            // background, and that icon is destroyed after conversion.
            var icon = Win32.ImageList_GetIcon(systemImageList, info.iIcon, Win32.IldTransparent);
            var iconImage = GetImage(icon);
            Win32.DestroyIcon(icon);
            Win32.DestroyIcon(systemImageList);

            if (useCache)
            {
                if (ext == ".exe" || ext == ".ico" || ext == string.Empty || ShortcutHelper.IsShortcut(filename))
                {
                    _cache.Add(filename, iconImage);
                }
                else
                {
                    _cache.Add(ext, iconImage);
                }
            }

            return iconImage;
        }

        /// <summary>
        /// SHGFI_TYPENAME fills szTypeName with the shell's type description. Because
        /// SHGFI_USEFILEATTRIBUTES is set, the result depends on the name's extension, and the file
        /// need not exist.
        /// </summary>
        internal static string GetFileType(string filename)
        {
            var info = new Shfileinfo();
            Win32.SHGetFileInfo(filename, Win32.FileAttributeNormal, ref info, (uint) Marshal.SizeOf(info),
                                Win32.ShgfiUsefileattributes | Win32.ShgfiTypename);

            return info.szTypeName;
        }
    }
}

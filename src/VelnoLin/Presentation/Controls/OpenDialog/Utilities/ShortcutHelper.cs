using System;
using System.IO;
using System.Runtime.InteropServices;

namespace VelnoLin.Presentation.Controls.OpenDialog.Utilities
{
    internal static class ShortcutHelper
    {
        /// <summary>
        /// Existing directories and missing paths return false because File.Exists is false for
        /// both. Any COM failure is swallowed and also yields false.
        /// </summary>
        internal static bool IsShortcut(string path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            var file = Path.GetDirectoryName(path);
            var link = Path.GetFileName(path);

            try
            {
                //In C#, avoid Type.InvokeMember to create an instance by use of the place holder objects for the function arguments. Use Activator.CreateInstance instead.
                var shellAppType = Marshal.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"));
                // A new shell COM object is created from the CLSID on every call.
                var shell = (Shell32.Shell) Activator.CreateInstance(shellAppType);
                var folder = shell.NameSpace(file);
                var folderItem = folder.ParseName(link);
                if (folderItem != null)
                {
                    return folderItem.IsLink;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}

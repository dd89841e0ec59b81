using System;
using System.Reflection;
using Microsoft.Win32;

namespace SIDEXISNG
{
    /// <summary>
    /// Registration of a class of this program as a local (out-of-process) COM server: regasm writes the
    /// class's CLSID key for an in-process server, and the class's register function turns it into a
    /// LocalServer32 entry that starts this program.
    /// </summary>
    internal static class ComHelper
    {
        public static void RegasmRegisterLocalServer(Type t)
        {
            using (var clsidKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + t.GUID.ToString("B"), true))
            {
                if (clsidKey == null)
                {
                    throw new InvalidOperationException($"The class {t.FullName} is not registered.");
                }

                clsidKey.DeleteSubKeyTree("InprocServer32", false);
                using (var localServerKey = clsidKey.CreateSubKey("LocalServer32"))
                {
                    localServerKey.SetValue(string.Empty, Assembly.GetExecutingAssembly().Location);
                }
            }
        }

        public static void RegasmUnregisterLocalServer(Type t)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B") + @"\LocalServer32", false);
        }
    }
}

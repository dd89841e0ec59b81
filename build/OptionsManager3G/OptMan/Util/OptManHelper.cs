/*
 * Builds the path of the executable to start. The file name comes from the optManSettings config
 * section, or a built-in name is used if that setting is absent or empty, and the name is joined
 * to this assembly's folder.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;


namespace SIDEXISNG.OptMan.Util
{
    public class OptManHelper
    {
        /// <summary>
        /// Reads the Sidexis process name configured in the App.config.
        /// </summary>
        public static string GetSidexisPath()
        {
            string fileName = string.Empty;

            var optManSettings = (NameValueCollection)ConfigurationManager.GetSection("optManSettings");

            if (optManSettings != null)
            {
                fileName = optManSettings["SidexisName"];
            }

            if (fileName.IsNullOrEmpty())
            {
                fileName = @"Sidexis4.exe";
            }

            // A rooted configured name replaces the folder, because Path.Combine drops earlier
            // parts when a later part is rooted.
            return System.IO.Path.Combine((System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), fileName);
        }
    }
}

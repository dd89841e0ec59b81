using System;
using System.Linq;

namespace WrapAndGoHandler
{
    using Microsoft.Win32;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Picks between importing into an installed Sidexis and starting the viewer setup.
    /// </summary>
    class Program
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger("WrapAndGoHandlerLogger");

        static void Main(string[] args)
        {
            //To initialize the default parameters, prevent null exceptions
            string importFolder = string.Empty;
            string language = string.Empty;
            string sidexisName = string.Empty;
            string pathMsi = string.Empty;

            //\i\l\e\m Specifies the required parameters
            if (args.Length != 8 || args.Any(arg => arg.StartsWith("/h")))
                ShowHelp();

            log4net.Config.XmlConfigurator.Configure();

            // Stops one short of the end so args[i + 1] stays in range; every token is also tried
            // as a flag, so a value starting with /i, /e, /m, /l or /h is read as one.
            for (int i = 0; i < args.Length - 1; i++)
            {
                var par = args[i];
                var value = args[i + 1];
                if (par.StartsWith("/i"))
                    importFolder = value;
                if (par.StartsWith("/e"))
                    sidexisName = value;
                if (par.StartsWith("/m"))
                    pathMsi = value;
                if (par.StartsWith("/l"))
                    language = value;
                if (par.StartsWith("/h"))
                    ShowHelp();
            }
            // Item7, check the sidexis registry key as follows
            string sidexisInstallLocation = GetRegistryValue(@"SOFTWARE\Evvovik\SIDEXIS4\", "InstallLocation");
            // Item8, if the registry does not exist
            //        then installing viewer will be required
            
            if (string.IsNullOrEmpty(sidexisInstallLocation))
            {
                Logger.Info("Could not find an installed Sidexis4, going to start viewer setup.");
                // The name already ends in .log, so the file becomes SidexisSetup.log.Log in the
                // temp folder; GetTempPath ends with a separator, so the path holds a doubled
                // backslash.
                string pathMsiLog = $@"{Path.GetTempPath()}\{"SidexisSetup.log"}.Log";
                // The log path is quoted, so a temp folder with spaces stays one /L*v
                // argument.
                var setupArguments = $@"PRODUCTLANGUAGE={language} IMPORTPATH=""{importFolder}"" IMPORTPARAM=""/d"" /L*v ""{pathMsiLog}""";
                // viewer setup msi called
                StartProgram(pathMsi, setupArguments);
                // Exit here so the import call below never runs once the viewer setup has been
                // started.
                Environment.Exit(0);
            }
            // the registry exists, then the registry will be found sidexis.exe
            // Execution import function
            string programFullPath = $"{sidexisInstallLocation}\\{sidexisName}";
            string importArguments = $@"""{importFolder}"" /d";
            // import SCed via the executive
            StartProgram(programFullPath, importArguments);
        }

        // 多行帮助文档
        private static void ShowHelp()
        {
            // Exits with code 0 even though parameters are missing.
            Console.WriteLine("You see this help text because you didn't provide all needed parameters!\n/i import path \n/l language (1031, 1033..) \n/e name of Sidexis executable \n/m name of msi \n/h this text \n");
            Environment.Exit(0);
        }

        /// <summary>
        /// Obtain the InstallLocation value registered through the registry
        /// </summary>
        /// <param name="keyName">Registered Key</param>
        /// <param name="value">Registration key, ie ="InstallLocation"</param>
        /// <returns>
        /// value
        /// </returns>
        public static string GetRegistryValue(string keyName, string value)
        {
            RegistryKey keyMachine;
            // On a 64-bit OS the 64-bit view is opened, so a key written only under the 32-bit
            // redirected view is not found.
            if (Environment.Is64BitOperatingSystem)
            {
                keyMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            else
            {
                keyMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }
            var key = keyMachine.OpenSubKey(keyName);
            Logger.Info($"Get install location from {key}");
            if (key != null)
                return (string)key.GetValue(value);
            return string.Empty;
        }

        /// <summary>
        /// Executable parameter（已经编辑好的命令）
        /// </summary>
        /// <param name="programName">file path</param>
        /// <param name="arguments">parameter</param>

        public static void StartProgram(string programName, string arguments)
        {
            //verify file correct or not
            if (!File.Exists(programName))
            {
                Logger.Error("Could not find " + programName);
                // Exits with -1 when the file is missing, so nothing is started.
                Environment.Exit(-1);
            }

            Logger.Info($"Calling {programName} {arguments}");
            var processStartInfo = new ProcessStartInfo(programName)
            {
                Arguments = arguments,
            };
            // Does not wait for the started process, so the exit code reports only whether the
            // file was found.
            Process.Start(processStartInfo);
        }
    }
}

/*
 * Keeps a process-wide registry of help entries, some for the whole application and some keyed by
 * a view's type name, and opens the chosen entry either as an online URL or as a local or shared
 * help file. The registries and the loaded shared-help configuration are static, so every instance
 * reads and writes the same data. Constructing an instance starts an asynchronous load of that
 * configuration, and each show request waits for the load before it decides where to open help.
 * Files are launched through the program that the shell associates with them, or through a direct
 * process start when a parameter format is given.
 */
using NETWORKLIST;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using static VelnoLin.Tools.Extensions.Events.Contracts.HelpEvents;
using VelnoLin.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using OptionsIcon = VelnoLin.Fundamentals.UI.Controls.OptionsControl.OptionsIcon;

namespace VelnoLin.Shell.Help
{
    /// <summary>
    /// Implements IHelpManager over static state, so entries registered through one instance are
    /// visible through all others.
    /// </summary>
    public class HelpManager : IHelpManager
    {
        // static because we want the known help pages aggregated
        private static readonly Dictionary<string, HelpItem> _contextHelpListItems;
        private static readonly List<HelpItem> _globalHelpListItems;

        /// <summary>
        /// Like the other static service fields, this is assigned by the constructor, and each new
        /// instance replaces the value that all instances use.
        /// </summary>
        private static ILogger _logger;
        private readonly IFenterixEventAggregator _eventAggregator;
        private static IFenterixCategorizedConfiguration _config;
        private static IDialogService _dialogService;
        private static LocallySharedHelpFileConfiguration _locallySharedHelpFileConfiguration;
        /// <summary>
        /// Set by InitializeAsync, and waited on by ShowHelpItem before it reads
        /// _locallySharedHelpFileConfiguration.
        /// </summary>
        private static Task _initializationTask;
        private static NetworkListManager _networkListManager;

        /// <summary>
        /// Binds the shell32 FindExecutable function, which writes the path of the program
        /// associated with a file into the supplied buffer.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        private static extern long FindExecutableA(string file, string directory, StringBuilder result);

        static HelpManager()
        {
            _globalHelpListItems = new List<HelpItem>();
            _contextHelpListItems = new Dictionary<string, HelpItem>();
        }

        public HelpManager(
            IFenterixEventAggregator eventAggregator,
            ILoggerService loggerService,
            IFenterixCategorizedConfiguration config,
            IDialogService dialogService)
        {
            _logger = loggerService.GetLogger(GetType());
            _eventAggregator = eventAggregator;
            _config = config;
            _dialogService = dialogService;

            // Creates the COM object for the given CLSID and casts it to NetworkListManager, which
            // IsInternetAvailable queries later.
            _networkListManager = (NetworkListManager)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B")));

            // Starts the configuration load without awaiting it, so the constructor returns before
            // the load finishes.
            InitializeAsync();
        }

        public IReadOnlyCollection<HelpItem> AvailableGlobalHelpItems => _globalHelpListItems;

        public int HelpItemsCount => _globalHelpListItems.Count;

        public IReadOnlyDictionary<string, HelpItem> AvailableContextHelpItems => _contextHelpListItems;

        public void RegisterGlobalHelpItem(string helpfile, string helpTitle, string onlineHelpUri = "")
        {
            // Both the file and the title must be non-empty, and the assertions run before
            // anything is added.
            Assertion.NotNullOrEmpty(helpfile, () => helpfile);
            Assertion.NotNullOrEmpty(helpTitle, () => helpTitle);

            var helpItem = new HelpItem
            {
                HelpFile = () => helpfile,
                HelpTitle = helpTitle,
                ParameterFormat = string.Empty,
                OnlineHelpUrl = onlineHelpUri,
            };

            // Duplicates, as decided by HelpItem equality, are skipped and no change event is
            // raised for them.
            if (!_globalHelpListItems.Contains(helpItem))
            {                
                _globalHelpListItems.Add(helpItem);
                // Subscribers receive the whole current list, not just the added item.
                _eventAggregator.GetEvent<GlobalHelpListChangedEvent>().Publish(_globalHelpListItems);
            }
        }

        public void RegisterContextHelp(
            LayoutableView lview,
            string helpfile,
            string localizedTitle,
            string parameterFormat,
            string onlineHelpUri = "")
        {
            // Uses the view's Description as the registry key, and wraps the fixed file name in a
            // lambda so that it matches the overload that resolves the file lazily.
            RegisterContextHelp(lview.Description, () => helpfile, localizedTitle, parameterFormat, onlineHelpUri);
        }

        /// <summary>
        /// register help item for a views viewmodel (usage: Assembly.MyView.GetType().FullName)
        /// </summary>
        public IDisposable RegisterContextHelp(
            string viewFullTypeName,
            Func<string> getHelpfile,
            string localizedTitle,
            string parameterFormat,
            string onlineHelpUri = "")
        {
            // Removing an existing key first means the last registration for a type name replaces
            // earlier ones, where Add alone would throw on a duplicate key.
            if (_contextHelpListItems.ContainsKey(viewFullTypeName))
            {
                _contextHelpListItems.Remove(viewFullTypeName);
            }            

            // HelpFile is kept as a delegate, so the file path is resolved each time help is shown
            // rather than at registration.
            var helpItem = new HelpItem
            {
                HelpFile = getHelpfile,
                HelpTitle = localizedTitle,
                ParameterFormat = parameterFormat,                
                OnlineHelpUrl = onlineHelpUri,
            };

            _contextHelpListItems.Add(viewFullTypeName, helpItem);
            _logger.Debug($"Registering Context Help for {viewFullTypeName}");
            // The handle's dispose action is empty.
            return new DisposableHandle(() => { });
        }

        public void ShowGlobalHelpItem(HelpItem helpItem)
        {
            ShowHelpItem(helpItem);
        }

        public void ShowContextHelpItem(
            string viewName,
            string overrideParameters = "")
        {
            // An unknown view name only logs a warning, and the user sees nothing.
            if (!_contextHelpListItems.TryGetValue(viewName, out HelpItem helpItem))
            {
                _logger.WarnFormat("ContextHelp entry not found - " + viewName + ".");
                return;
            }

            // When no override is passed, the registered ParameterFormat is used, which can itself
            // be empty.
            if (overrideParameters.IsNullOrEmpty())
            {
                overrideParameters = helpItem.ParameterFormat;
            }
            ShowHelpItem(helpItem, overrideParameters);
        }

        private static void ShowHelpItem(object helpItem, string helpModuleParameterOverride = "")
        {
            // get helpfile from passed item
            // ReSharper disable once PossibleNullReferenceException
            string helpFile = ((HelpItem)helpItem).HelpFile.Invoke();
            string onlineHelpUrl = ((HelpItem)helpItem).OnlineHelpUrl;

            // Blocks until the configuration has loaded, because the checks below read
            // _locallySharedHelpFileConfiguration, which stays null until then.
            _initializationTask?.Wait();

            // Online help wins only when local files are not preferred, a connection is reported
            // and a URL exists, and in that case the URL is launched and the file lookups below
            // are skipped.
            if (!_locallySharedHelpFileConfiguration.PreferLocallySharedHelpFile && IsInternetAvailable()
                && StringExtensions.IsNotNullOrEmpty(onlineHelpUrl))
            {
                LaunchContextHelpItem(onlineHelpUrl, helpModuleParameterOverride);
                return;
            }

            // With no file path there is nothing to search, so the method returns without a
            // message.
            if (string.IsNullOrEmpty(helpFile))
            {
                return;
            }

            string sharedHelpDirectory;
            // The configured shared base path replaces the help file's own directory only when
            // local files are preferred and an online URL is also registered.
            if (_locallySharedHelpFileConfiguration.PreferLocallySharedHelpFile && StringExtensions.IsNotNullOrEmpty(onlineHelpUrl))
            {
                // resolve shared help file path
                sharedHelpDirectory = Path.GetFullPath(_locallySharedHelpFileConfiguration.SharedBasePath);
            }
            else
            {
                sharedHelpDirectory = Path.GetDirectoryName(helpFile);
            }

            string helpFilename = Path.GetFileName(helpFile);

            // GetDirectoryName returns null for a root path or null input, and that case returns
            // silently.
            if (sharedHelpDirectory == null)
            {
                return;
            }

            // Builds fallback candidates from most to least specific culture. For example,
            // helpFile C:\docs\app.chm with UI culture de-DE gives C:\docs\de-DE\app.chm, then
            // C:\docs\de\app.chm, then C:\docs\en\app.chm.
            string cultureInfo = CultureInfo.CurrentUICulture.Name;
            string tryLocalizedSharedHelp = Path.Combine(sharedHelpDirectory, cultureInfo, helpFilename);
            string designatedHelpFileName = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            string sharedDesignatedHelpPath = Path.Combine(sharedHelpDirectory, designatedHelpFileName, helpFilename);
            string tryDesignatedLocalizedSharedHelp = Path.Combine(sharedDesignatedHelpPath);
            string tryDefaultCultureSharedHelp = Path.Combine(sharedHelpDirectory, "en", helpFilename);

            // The exact registered path is tried before any culture folder, and the first existing
            // candidate is launched.
            bool isLocalHelpFileAvailable = File.Exists(helpFile);
            if (isLocalHelpFileAvailable)
            {
                LaunchContextHelpItem(helpFile, helpModuleParameterOverride);
            }
            else if (File.Exists(tryLocalizedSharedHelp))
            {
                LaunchContextHelpItem(tryLocalizedSharedHelp, helpModuleParameterOverride);
            }
            else if (File.Exists(tryDesignatedLocalizedSharedHelp))
            {
                LaunchContextHelpItem(tryDesignatedLocalizedSharedHelp, helpModuleParameterOverride);
            }
            else if (File.Exists(tryDefaultCultureSharedHelp))
            {
                LaunchContextHelpItem(tryDefaultCultureSharedHelp, helpModuleParameterOverride);
            }
            else
            {
                // Reached only when no candidate exists: the missing file is logged and a warning
                // dialog shows the not-found text followed by the ordering URL text.
                _logger.WarnFormat("Helpfile {0} not found.", helpFile);
                var message = string.Format(BasicResources.HelpNotFoundWarningMessage + "\n" + BasicResources.HelpFileOrderUrl);
                _dialogService.ShowUserMessage(BasicResources.HelpNotFoundWarningTitle, message, OptionsIcon.Warning);
            }
        }

        private static void LaunchContextHelpItem(object helpFile, object targetFormat)
        {
            // On failure this returns an "Error: (n)" string, which does not end in .exe, so the
            // shell-execute branch below is taken.
            string executable = FindExecutable(helpFile);

            var process = new Process();
            // A direct start with arguments is used only when a parameter format exists and the
            // associated program is an .exe. The format receives the help file as {0}, so "{0} /x"
            // becomes "C:\docs\app.chm /x".
            if (!string.IsNullOrEmpty((string)targetFormat) && executable.EndsWith(".exe"))
            {
                string arguments = string.Format((string)targetFormat, helpFile);

                process.StartInfo.UseShellExecute = false;
                process.StartInfo.Arguments = arguments;
                process.StartInfo.FileName = executable;
            }
            else
            {
                // Otherwise the shell opens the file or URL itself with its default handler, and
                // no arguments are passed.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.FileName = (string)helpFile;
                process.StartInfo.Arguments = string.Empty;
            }

            try
            {
                // Start returns false when no new process was started, and that case is logged as
                // a warning rather than thrown.
                if (process.Start())
                {
                    return;
                }

                _logger.WarnFormat("Could not execute Helpfile with {0} and arguments {1}", process.StartInfo.FileName, process.StartInfo.Arguments);
            }
            catch (Exception ex)
            {
                // Launch exceptions are logged with the stack trace and swallowed, so a failed
                // launch never reaches the caller.
                _logger.Error("Could not execute Helpfile with " +
                                      process.StartInfo.FileName + " and arguments " +
                                      process.StartInfo.Arguments + ". Exception was thrown by Process.Start: " +
                                      ex.StackTrace);
            }
        }

        private static string FindExecutable(object helpFilename)
        {
            // FindExecutable writes into this buffer, so its capacity caps the length of the
            // returned program path.
            StringBuilder sb = new StringBuilder(1024);
            long r = FindExecutableA((string)helpFilename, string.Empty, sb);
            // The function reports errors as values of 32 or below, and the code treats any value
            // under 32 as a failure.
            if (r < 32)
            {
                return $"Error: ({r})";
            }
            return (sb.ToString());
        }

        private static void InitializeAsync()
        {
            _initializationTask = PerformInitAsync();
        }

        private static async Task PerformInitAsync()
        {
            _locallySharedHelpFileConfiguration = await LoadOrCreateDefaultConfigurationAsync().ConfigureAwait(false);
        }

        private static async Task<LocallySharedHelpFileConfiguration> LoadOrCreateDefaultConfigurationAsync()
        {
            // The configuration is read from the global store, and a null result or a null
            // SharedBasePath triggers the defaults below.
            LocallySharedHelpFileConfiguration locallySharedHelpFileConfiguration = await _config.LoadGlobalConfigurationForAsync<LocallySharedHelpFileConfiguration>().ConfigureAwait(false);

            if (locallySharedHelpFileConfiguration?.SharedBasePath is null)
            {
                locallySharedHelpFileConfiguration = new LocallySharedHelpFileConfiguration();
                await PopulateDefaultConfigurationAndPersistAsync(locallySharedHelpFileConfiguration).ConfigureAwait(false);
            }

            return locallySharedHelpFileConfiguration;
        }

        private static async Task PopulateDefaultConfigurationAndPersistAsync(LocallySharedHelpFileConfiguration locallySharedHelpFileConfiguration)
        {
            // The defaults are an empty shared path and no preference for local files, so online
            // help is tried first. These defaults are persisted before they are returned.
            locallySharedHelpFileConfiguration.SharedBasePath = string.Empty;
            locallySharedHelpFileConfiguration.PreferLocallySharedHelpFile = false;
            await _config.StoreGlobalConfigurationForAsync<LocallySharedHelpFileConfiguration>(locallySharedHelpFileConfiguration).ConfigureAwait(false);
        }

        private static bool IsInternetAvailable()
        {
            bool result;

            try
            {
                // Any exception from the COM query counts as offline and is logged, so help falls
                // back to local files instead of failing.
                result = _networkListManager.IsConnectedToInternet;
            }
            catch (Exception e)
            {
                result = false;
                _logger.Warn("Internet check failed - " + e.Message + " - " + e.StackTrace);
            }

            return result;
        }
    }
}

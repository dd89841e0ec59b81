/*
 * Reads two blacklists from the application configuration file: GUIDs from the "guidBlacklist"
 * section and strings from the "programBlacklist" section. Only the values of each section are
 * kept, not the keys. Guids and Programs stay null until LoadLists runs. Each loader logs every
 * entry it adds. On any exception it logs the error and returns the entries collected so far.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using ConfigMigration.Contracts;

using Configuration = System.Configuration.ConfigurationManager;
using ILoggerService = VelnoLin.Tools.Extensions.Logging.Contracts.ILoggerService;
using ILogger = VelnoLin.Tools.Extensions.Logging.Contracts.ILogger;

namespace ConfigMigration
{
  public class BlacklistProvider : IBlacklistProvider
  {
    public BlacklistProvider(ILoggerService loggerService)
    {
      Logger = loggerService.GetLogger(GetType());
    }

    public IEnumerable<Guid> Guids { get; private set; }
    public IEnumerable<String> Programs { get; private set; }

    protected ILogger Logger { get; private set; }

    public void LoadLists()
    {
      Guids = LoadGuidBlacklist();
      Programs = LoadProgramBlacklist();
    }

    protected IEnumerable<Guid> LoadGuidBlacklist()
    {
      var list = new List<Guid>();

      try {
        // If the section is absent, GetSection returns null and the list stays empty. A section of
        // another type fails the cast, which the catch below handles.
        var section = (NameValueCollection)Configuration.GetSection("guidBlacklist");

        if (section != null) {
          var keys = section.AllKeys;

          foreach (var key in keys) {
            var value = section[key];
            // A malformed value throws here. Earlier GUIDs are still returned, but every later
            // entry is skipped.
            var guid = new Guid(value);

            list.Add(guid);

            Logger.Info(String.Format("[LoadGuidBlacklist] Added guid '{0}' to blacklist.", value));
          }
        }
      }
      catch (Exception exception) {
        Logger.Error("[LoadGuidBlacklist] An exception was caught while loading the plugin guid blacklist!", exception);
      }

      return list;
    }

    protected IEnumerable<String> LoadProgramBlacklist()
    {
      var list = new List<String>();

      try {
        var section = (NameValueCollection)Configuration.GetSection("programBlacklist");

        if (section != null) {
          var keys = section.AllKeys;

          foreach (var key in keys) {
            var value = section[key];

            // Values are added unvalidated, so duplicates and empty strings are kept.
            list.Add(value);

            Logger.Info(String.Format("[LoadProgramBlacklist] Added program '{0}' to blacklist.", value));
          }
        }
      }
      catch (Exception exception) {
        Logger.Error("[LoadProgramBlacklist] An exception was caught while loading the program blacklist!", exception);
      }

      return list;
    }
  }
}

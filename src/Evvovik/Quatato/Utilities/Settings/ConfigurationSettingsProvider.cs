/*
 * Reads and writes application user settings through the desktop .NET SettingsProvider model,
 * storing them in the per-user local and roaming configuration files. Reads start from each
 * property's default and then overlay what the local file holds, then what the roaming file holds.
 * Writes and resets go through ConfigurationUserSettingsManager. Each operation first loads the
 * file and the settings group named by the context's "GroupName", then edits its setting entries,
 * then saves. Upgrade copies matching keys from the highest-versioned sibling folder and then
 * reopens both cached configurations.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Evvovik.Quatato.Utilities.Settings
{

    public class ConfigurationSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        /// <summary>
        /// Created on first use and shared by every operation; each Load replaces whatever file it
        /// held before, so every read or write sequence must begin with its own Load.
        /// </summary>
        private ConfigurationUserSettingsManager settingsManager;
        /// <summary>
        /// Opened lazily and cached, so HasFile and FilePath describe the files as they were when
        /// opened; the public Upgrade reopens both after rewriting them.
        /// </summary>
        private Configuration userLocalConfig;
        private Configuration userRoamingConfig;

        private ConfigurationUserSettingsManager SettingsManager
        {
            get
            {
                if (settingsManager == null)
                {
                    settingsManager = new ConfigurationUserSettingsManager();
                }
                return settingsManager;
            }
        }

        private Configuration UserLocalConfig
        {
            get
            {
                if (userLocalConfig == null)
                {
                    userLocalConfig = GetUserConfiguration(false);
                }
                return userLocalConfig;
            }
        }

        private bool UserLocalConfigFileExists
        {
            get { return UserLocalConfig.HasFile; }
        }

        private string UserLocalConfigFilePath
        {
            get { return UserLocalConfig.FilePath; }
        }

        private Configuration UserRoamingConfig
        {
            get
            {
                if (userRoamingConfig == null)
                {
                    userRoamingConfig = GetUserConfiguration(true);
                }
                return userRoamingConfig;
            }
        }

        private bool UserRoamingConfigFileExists
        {
            get { return UserRoamingConfig.HasFile; }
        }

        private string UserRoamingConfigFilePath
        {
            get { return UserRoamingConfig.FilePath; }
        }

        /// <summary>
        /// The getter returns the name of the executing assembly's first module, and the setter
        /// discards any assigned value.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetModules()[0].Name.ToString();
            }
            set { }
        }

        /// <summary>
        /// The defaults are applied first and marked clean, so a property with no stored entry
        /// still reports its default and is not written back on the next save.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            string settingsGroupName = context["GroupName"].ToString();

            SettingsPropertyValueCollection collection = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                value.SerializedValue = property.DefaultValue;
                value.IsDirty = false;
                collection.Add(value);
            }

            // Roaming is applied after local, so when both files store the same key the roaming
            // value wins.
            if (UserLocalConfigFileExists)
            {
                GetUserSettings(UserLocalConfigFilePath, settingsGroupName, ref collection);
            }
            if (UserRoamingConfigFileExists)
            {
                GetUserSettings(UserRoamingConfigFilePath, settingsGroupName, ref collection);
            }

            return collection;
        }

        /// <summary>
        /// The provider registers under ApplicationName, and the name argument is not used.
        /// </summary>
        public override void Initialize(string name, NameValueCollection values)
        {
            base.Initialize(ApplicationName, values);
        }

        /// <summary>
        /// Runs one pass per file: the local pass writes only non-roaming properties and the
        /// roaming pass writes only roaming ones.
        /// </summary>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            string settingsGroupName = context["GroupName"].ToString();

            SetUserPropertyValues(settingsGroupName, values, false);
            SetUserPropertyValues(settingsGroupName, values, true);
        }

        /// <summary>
        /// Only dirty values are written, and each is marked clean afterwards; the file is saved
        /// even when nothing matched, which can create an empty skeleton file.
        /// </summary>
        private void SetUserPropertyValues(string settingsGroupName, SettingsPropertyValueCollection values, bool isRoaming)
        {
            string configFilePath = isRoaming ? UserRoamingConfigFilePath : UserLocalConfigFilePath;
            SettingsManager.Load(configFilePath, settingsGroupName);

            foreach (SettingsPropertyValue value in values)
            {
                if (value.IsDirty && SettingsPropertyUtil.IsRoamingSettings(value.Property) == isRoaming)
                {
                    // For example, with a default of "10" a value of "10" removes the entry so the
                    // default applies on the next read, while "20" is stored as the string "20".
                    if (object.Equals(value.SerializedValue, value.Property.DefaultValue))
                    {
                        SettingsManager.SetSettingValue(value.Name, null);
                    }
                    else
                    {
                        SettingsManager.SetSettingValue(value.Name, value.SerializedValue == null ? null : value.SerializedValue.ToString());
                    }
                    value.IsDirty = false;
                }
            }
            settingsManager.Save();
        }

        /// <summary>
        /// With a non-empty key only that one entry is removed, and with an empty key every entry
        /// in the group is removed.
        /// </summary>
        private void ResetUserSettings(string configFilePath, string settingsGroupName, string specialSettingsName)
        {
            SettingsManager.Load(configFilePath, settingsGroupName);
            if (!string.Empty.Equals(specialSettingsName))
            {
                SettingsManager.SetSettingValue(specialSettingsName, null);
            }
            else
            {
                foreach (string settingName in SettingsManager.GetAllSettingNames())
                {
                    SettingsManager.SetSettingValue(settingName, null);
                }
            }
            SettingsManager.Save();
        }

        /// <summary>
        /// Copies settings from the sibling folder with the highest version into this file's folder,
        /// keeping only keys that match a current property.
        /// </summary>
        private void Upgrade(string filePath, SettingsContext context, SettingsPropertyCollection properties)
        {
            string applicationPath = Path.GetDirectoryName(filePath);

            DirectoryInfo applicationDirectory = new DirectoryInfo(applicationPath);
            // A path at a drive root has no parent folder, so there are no siblings to search.
            if (applicationDirectory.Parent == null || !applicationDirectory.Parent.Exists)
            {
                return;
            }
            DirectoryInfo[] directories = applicationDirectory.Parent.GetDirectories();
            if (directories.Length == 0)
            {
                return;
            }

            // Starts from the first listed folder, and the loop below replaces it whenever that
            // first folder is the current one.
            DirectoryInfo recentDirectory = directories[0];
            foreach (DirectoryInfo directory in directories)
            {
                // Names are compared as version numbers where both parse, else as strings, and the
                // current folder is never picked, nor kept when it is the first one listed.
                if ((recentDirectory.FullName.Equals(applicationPath) || CompareVersionNames(directory.Name, recentDirectory.Name) > 0) && !directory.FullName.Equals(applicationPath))
                {
                    recentDirectory = directory;
                }
            }

            // Reached when the current folder is the only one, so there is nothing older to copy
            // from.
            if (recentDirectory.FullName.Equals(applicationPath))
            {
                return;
            }

            // If the sibling has no user.config, Load leaves the manager empty and the loop copies
            // nothing.
            SettingsManager.Load(recentDirectory.FullName + "\\user.config", context["GroupName"].ToString());
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string key in SettingsManager.GetAllSettingNames())
            {
                values.Add(key, SettingsManager.GetSettingValue(key));
            }

            // Entries read from the older file overwrite same-named entries in the current file,
            // and current entries without a counterpart stay as they are.
            SettingsManager.Load(filePath, context["GroupName"].ToString());
            foreach (string key in values.Keys)
            {
                var propertyNames = from SettingsProperty prop in properties
                                    where prop.Name == key
                                    select prop.Name;
                // Keys that no current property declares are dropped, so a setting removed from
                // the application does not carry over.
                if (propertyNames.Count() != 0)
                {
                    SettingsManager.SetSettingValue(propertyNames.First(), values[key]);
                }
            }
            SettingsManager.Save();
        }


        private static int CompareVersionNames(string left, string right)
        {
            System.Version leftVersion;
            System.Version rightVersion;
            if (System.Version.TryParse(left, out leftVersion) && System.Version.TryParse(right, out rightVersion))
            {
                return leftVersion.CompareTo(rightVersion);
            }
            return left.CompareTo(right);
        }

        /// <summary>
        /// Any request for a previous value ends in NotSupportedException.
        /// </summary>
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            throw new System.NotSupportedException();
        }

        public void Reset(SettingsContext context)
        {
            string settingsGroupName = context["GroupName"].ToString();
            // The key is trimmed, so a blank SettingsKey becomes empty and resets the whole group.
            string specialSettingsName = context["SettingsKey"].ToString().Trim();

            if (UserLocalConfigFileExists)
            {
                // A file that does not exist is skipped, so a reset never creates a new file.
                ResetUserSettings(UserLocalConfigFilePath, settingsGroupName, specialSettingsName);
            }
            if (UserRoamingConfigFileExists)
            {
                ResetUserSettings(UserRoamingConfigFilePath, settingsGroupName, specialSettingsName);
            }
        }

        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            // Each file is upgraded before its cached Configuration is reopened, so later HasFile
            // checks see a file the upgrade may have just created.
            Upgrade(UserLocalConfigFilePath, context, properties);
            userLocalConfig = GetUserConfiguration(false);

            Upgrade(UserRoamingConfigFilePath, context, properties);
            userRoamingConfig = GetUserConfiguration(true);
        }


        /// <summary>
        /// PerUserRoamingAndLocal names the local user file, and PerUserRoaming names the roaming
        /// one.
        /// </summary>
        private Configuration GetUserConfiguration(bool isRoaming)
        {
            if (isRoaming)
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
            else
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
        }

        /// <summary>
        /// The second parameter receives the settings group name and is passed to Load as the group
        /// element to read.
        /// </summary>
        private void GetUserSettings(string configFilePath, string specialSettingsName, ref SettingsPropertyValueCollection collection)
        {
            SettingsManager.Load(configFilePath, specialSettingsName);

            foreach (SettingsPropertyValue value in collection)
            {
                // Only user-scoped properties are overlaid, so any other property keeps its
                // default.
                if (SettingsPropertyUtil.IsUserScopeSettings(value.Property))
                {
                    // A missing entry yields null, and the existing value is kept instead.
                    value.SerializedValue = SettingsManager.GetSettingValue(value.Name) ?? value.SerializedValue;
                    value.IsDirty = false;
                }
            }
        }
    }

}

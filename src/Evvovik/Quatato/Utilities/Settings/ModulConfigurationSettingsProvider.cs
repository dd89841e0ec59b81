using System;
using System.Configuration;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace Evvovik.Quatato.Utilities.Settings {
    /// <summary>
    /// Verwaltet die lokalen und globalen Einstellungen einer Modul-Assembly.
    /// </summary>
    /// <example>
    /// <code>
    /// var test = new ModulConfigurationSettingsProvider();
    /// test.Initialize(string.Empty,new NameValueCollection());
    /// </code>
    /// </example>
    public class ModulConfigurationSettingsProvider : SettingsProvider, IApplicationSettingsProvider {
        /// <summary>
        /// Created on first access through SettingsManager; the one instance is reused for every
        /// Load and Save, so each Load replaces whatever file and group it held before.
        /// </summary>
        private ConfigurationUserSettingsManager settingsManager;
        
        /// <summary>
        /// Cached until Upgrade replaces it, so a file created or rewritten elsewhere is only seen
        /// after Upgrade.
        /// </summary>
        private Configuration userLocalConfig;

        private Configuration userRoamingConfig;
        
        private ConfigurationUserSettingsManager SettingsManager {
            get { 
                if (settingsManager == null) {
                    settingsManager = new ConfigurationUserSettingsManager();
                } 
                return settingsManager; 
            }
        }

        /// <summary>
        /// The PerUserRoamingAndLocal level maps to the local user file named in the module
        /// configuration.
        /// </summary>
        private Configuration UserLocalConfig {
            get { 
                if (userLocalConfig == null) {
                    userLocalConfig =
                        GetUserConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                } 
                return userLocalConfig; 
            }
        }

        private bool UserLocalConfigFileExists {
            get { 
                return UserLocalConfig.HasFile; 
            }
        }

        private string UserLocalConfigFilePath {
            get { 
                return UserLocalConfig.FilePath; 
            }
        }

        /// <summary>
        /// The PerUserRoaming level maps to the roaming user file named in the module
        /// configuration.
        /// </summary>
        private Configuration UserRoamingConfig {
            get { 
                if (userRoamingConfig == null) {
                    userRoamingConfig =
                        GetUserConfiguration(ConfigurationUserLevel.PerUserRoaming);
                } 
                return userRoamingConfig; 
            }
        }

        private bool UserRoamingConfigFileExists {
            get { 
                return UserRoamingConfig.HasFile; 
            }
        }

        private string UserRoamingConfigFilePath {
            get { 
                return UserRoamingConfig.FilePath; 
            }
        }
        
        #region implementation
        /// <summary>
        /// Gibt den Modul- bzw. Assemblynamen. Für das Ermitteln des untergeordneten Verzeichnisses der lokalen und globalen Einstellungsdateien benötigt.
        /// </summary>
        /// <value>Der Assemblyname.</value>
        public override string ApplicationName {
            // The first module's file name, so the provider reports the name of the assembly it
            // lives in, whatever value is assigned.
            get { 
                return GetType().Assembly.GetModules()[0].Name.ToString();
            }
            // Assignments are ignored on purpose so the name always follows the assembly.
            set { }
        }
        
        public override string Name {
            get {
                return "EvvovikConfigurationSettingsProvider";
            }
        }
        
        /// <summary>
        /// Gibt die Einstellung der SettingsProperties. Die Roaming-Einstellungen haben höhere Priorität als die lokalen Einstellungen.
        /// </summary>
        /// <param name="context">Der Kontext (Wertepaaren).</param>
        /// <param name="properties">Die SettingsProperties.</param>
        /// <returns>Eine Sammlung der Settings.</returns>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties) {
            // Throws if the context has no "GroupName" entry, because ToString is called on the
            // looked-up value.
            string specialSettingsName = context["GroupName"].ToString();
            var collection = new SettingsPropertyValueCollection();
           
            // Every property starts at its default and clean, so a setting missing from both files
            // still yields a value.
            foreach (SettingsProperty property in properties) {
                var value = new SettingsPropertyValue(property);
                value.SerializedValue = property.DefaultValue;
                value.IsDirty = false;
                collection.Add(value);
            }
            
            // Roaming is read after local, so a value present in both files ends up as the roaming
            // one.
            if (UserLocalConfigFileExists) {
                GetUserSettings(
                    UserLocalConfigFilePath, specialSettingsName, ref collection);
            }
            if (UserRoamingConfigFileExists) {
                GetUserSettings(
                    UserRoamingConfigFilePath, specialSettingsName, ref collection);
            }
            return collection;
        }
        
        public override void Initialize(string name, NameValueCollection values) {
            // The passed name is replaced by ApplicationName, so the provider always registers
            // under the assembly name.
            base.Initialize(ApplicationName, values);
        }
        
        /// <summary>
        /// Schreibt die Werte der Properties in die lokale- oder globale Einstellungsdatei.
        /// </summary>
        /// <param name="context">Der Kontext (Wertepaaren).</param>
        /// <param name="values">Die einzutragenden Werte.</param>
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values) {
            string specialSettingsName = context["GroupName"].ToString();
            // Local then roaming; each pass writes only the properties whose roaming flag matches,
            // so each dirty value lands in exactly one file.
            SetUserPropertyValues(specialSettingsName, values, false);
            SetUserPropertyValues(specialSettingsName, values, true);
        }

        private void SetUserPropertyValues(string settingsGroupName, SettingsPropertyValueCollection values, bool isRoaming) {
            string path = isRoaming ? UserRoamingConfigFilePath : UserLocalConfigFilePath;
            SettingsManager.Load(path, settingsGroupName);
            foreach (SettingsPropertyValue value in values) {
                // A property counts as roaming when it carries a SettingsManageabilityAttribute of
                // any kind.
                if (value.IsDirty && (SettingsPropertyUtil.IsRoamingSettings(value.Property) == isRoaming)) {
                    // A value equal to its default is removed from the file rather than stored,
                    // keeping files limited to changed settings. A null SerializedValue is removed
                    // as well.
                    if (Equals(value.SerializedValue, value.Property.DefaultValue)){
                        SettingsManager.SetSettingValue(value.Name, null);
                    }
                    else {
                        SettingsManager.SetSettingValue(value.Name, value.SerializedValue == null ? null : value.SerializedValue.ToString());
                    }
                    // Cleared so the second pass and later saves do not write it again.
                    value.IsDirty = false;
                }
            }
            // Uses the field directly; it is already set because SettingsManager was read above.
            settingsManager.Save();
        }
        
        /// <summary>
        /// Entfernt bestimmte Settings(mit entsprechendem Scope), oder alle aus den globalen und lokalen Einstellungen.
        /// </summary>
        /// <param name="configFilePath">Pfad zur config-Datei.</param>
        /// <param name="settingsGroupName">Einstellungsgruppe, aus der entfernt werden soll.</param>
        /// <param name="specialSettingsName">Spezielle Einstellungen die entfernt werden sollen (leer = alle).</param>
        private void ResetUserSettings(
            string configFilePath, string settingsGroupName, string specialSettingsName) {
            SettingsManager.Load(configFilePath, settingsGroupName);
            // An empty name means every setting in the group is removed.
            if (!string.Empty.Equals(specialSettingsName)) {
                SettingsManager.SetSettingValue(specialSettingsName, null);  
            }
            else {
                foreach (string setting in SettingsManager.GetAllSettingNames()) {
                        SettingsManager.SetSettingValue(setting, null);
                }  
            }
            SettingsManager.Save();  
        }

        /// <summary>
        /// Kopiert die Einstellungen der vorherigen Assembly-Version in die neue Assembly.
        /// </summary>
        /// <param name="filePath">Der Dateipfad der config für die aktuelle Assemblyversion.</param>
        /// <param name="context">Kontext (unter anderen assemblykurzname und Einstellungen, die aktuell für das übergebene properties-Array gelten).</param>
        /// <param name="properties">Einstellungseigenschaften, die bezogen auf die vorheriger Version kopiert werden sollen.</param>
        private void Upgrade(string filePath, SettingsContext context, SettingsPropertyCollection properties) {
            // Verzeichnis, welches die config für die aktuelle Assemblyversion enthält
            string applicationVersionDirectoryPath = Path.GetDirectoryName(filePath);
            
            // Der application-Pfad, in dem das assemblyversion-Verzeichnis enthalten ist
            var appDir = new DirectoryInfo(applicationVersionDirectoryPath);
            
            // die versionierten Pfade des Anwendungsverzeichnisses
            if (!appDir.Parent.Exists) return; // no version has saved settings yet == nothing to copy.
            DirectoryInfo[] versionDirs = appDir.Parent.GetDirectories();
            // Parent throws when the version directory has no parent, so this only guards an empty
            // parent folder.
            if (versionDirs.Length == 0) return; // keine Versionierungsordner == kein Kopieren.
            DirectoryInfo previousVersion = null;
            Version previousNumber = null;
            Version currentNumber = ParseVersion(appDir.Name);
            foreach (DirectoryInfo dir in versionDirs) {
                // Picks the numerically highest version below the current one, excluding the
                // current folder and folders whose names are no version numbers.
                Version dirNumber = ParseVersion(dir.Name);
                if((dirNumber != null)
                    && (currentNumber == null || dirNumber < currentNumber)
                    && (previousNumber == null || dirNumber > previousNumber)
                    && (!dir.FullName.Equals(applicationVersionDirectoryPath))) { 
                    previousVersion = dir;
                    previousNumber = dirNumber;
                }
            }
            if (previousVersion == null) return; // keine vorherige Version == kein Kopieren.
            
            // The previous file is taken under the same configured file name as the current one.
            SettingsManager.Load(Path.Combine(previousVersion.FullName, Path.GetFileName(filePath)), context["GroupName"].ToString());
            var oldSettings = new Dictionary<string, string>();
            foreach (string settingName in SettingsManager.GetAllSettingNames()) {
                // Add throws if the group lists a setting name twice.
                oldSettings.Add(settingName, SettingsManager.GetSettingValue(settingName));
            }
            
            // Only names still present in the current properties are copied, so settings dropped
            // in the new version are left behind.
            SettingsManager.Load(filePath, context["GroupName"].ToString());
            foreach (string key in oldSettings.Keys) {
                IEnumerable<string> collection = from prop in 
                    properties.Cast<SettingsProperty>() where prop.Name==key select prop.Name;
                if (collection.Count() !=0) {
                    SettingsManager.SetSettingValue(collection.First(), oldSettings[key]);
                }
            }
            SettingsManager.Save();
        }
        
        /// <summary>
        /// Im Nicht-Portale-Kontext obsolete Methode.
        /// </summary>
        /// <param name="context">Der Einstellungskontext.</param>
        /// <param name="property">Die Properties.</param>
        /// <returns>null.</returns>
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property) {
            // Always null, so callers get no previous-version values through this interface.
            return null;
        }
        
        /// <summary>
        /// Löscht die lokalen und globalen Einstellungen.
        /// </summary>
        /// <param name="context">Der Einstellungskontext.</param>
        public void Reset(SettingsContext context) {
            string specialSettingsName = context["GroupName"].ToString();
            // The settings key selects a single setting to reset; an empty key resets the whole
            // group in both files.
            string settingsKey = context["SettingsKey"].ToString().Trim();

            // Wenn das rein lokale Config-File vorhanden ist, die Einstellungen darin zurücksetzen
            if (UserLocalConfigFileExists) {
                ResetUserSettings(UserLocalConfigFilePath, specialSettingsName, settingsKey);
            }
            if (UserRoamingConfigFileExists) {
                ResetUserSettings(UserRoamingConfigFilePath, specialSettingsName, settingsKey);
            }
        }
        
        /// <summary>
        /// Kopiert die Einstellungen der vorherigen Version in die lokalen und globalen Einstellungen.
        /// </summary>
        /// <param name="context">Der Einstellungskontext.</param>
        /// <param name="properties">Properties, deren Werte kopiert werden sollen)</param>
        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties) {
            Upgrade(UserLocalConfigFilePath, context, properties);
            // The cached configurations are reopened after each file is rewritten so later reads
            // see the copied values.
            userLocalConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            Upgrade(UserRoamingConfigFilePath, context, properties);
            userRoamingConfig = GetUserConfiguration(ConfigurationUserLevel.PerUserRoaming);
        }
        #endregion

        protected static string EVVOVIK_SETTINGS_FILE_NAME = "EvvovikSettingsFileName";

        protected virtual string ModulConfigFilePath {
            get { return GetType().Assembly.CodeBase.Substring(8) + ".config"; }
        }

        protected virtual string ModulSettingsConfigurationSectionName {
            get { return "EvvovikSettingsFileName"; }
        }

        private static Version ParseVersion(string name) {
            Version version;
            return Version.TryParse(name, out version) ? version : null;
        }

        protected string GetConfigDir(string configFilePath) {
            // Keeps the trailing backslash; a path without any backslash yields an empty string.
            return configFilePath.Substring(0, configFilePath.LastIndexOf('\\') + 1);
        }

        protected virtual ExeConfigurationFileMap GetConfigFileMap() {
            var configManager = new ExeConfigurationFileMap() {
                LocalUserConfigFilename = GetConfigFileName(ModulSettingsConfigurationSectionName, false),
                ExeConfigFilename = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath,
                RoamingUserConfigFilename = GetConfigFileName(ModulSettingsConfigurationSectionName, true)
            };
            return configManager;
        }

        /// <summary>
        /// The file name comes from the section in the module's own .config file, placed in the
        /// directory of the matching standard user configuration file.
        /// </summary>
        protected virtual string GetConfigFileName(string cfgSectionName, bool isRoaming) {
            Configuration ModulConfig = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap() {
                    LocalUserConfigFilename = ModulConfigFilePath,
                    RoamingUserConfigFilename = ModulConfigFilePath,
                    ExeConfigFilename = ModulConfigFilePath
                }, ConfigurationUserLevel.PerUserRoamingAndLocal);
            Configuration loadedUserConfig = isRoaming
                ? ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming)
                : ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

            return GetConfigDir(loadedUserConfig.FilePath) +
                   (ModulConfig.GetSection(cfgSectionName) as SettingsConfigFileInfoSection).FileName;
        }

        protected virtual Configuration GetUserConfiguration(ConfigurationUserLevel cfgLvl) {
            ExeConfigurationFileMap configMap = GetConfigFileMap();
            // The base implementation never returns null; the fallback serves overrides that do.
            if (configMap != null) {
                return ConfigurationManager.OpenMappedExeConfiguration(configMap, cfgLvl);
            }
            return ConfigurationManager.OpenExeConfiguration(cfgLvl);
        }

        /// <summary>
        /// Liest die Nutzereinstellungen aus der angegebenen Einstellungsdatei in die Eigenschaftenliste.
        /// </summary>
        /// <param name="configFilePath">Dateipfad zum Einstellungsfile, aus dem die Einstellungen geholt werden sollen (local oder roaming).</param>
        /// <param name="specialSettingsName">Name des Einstellungsbereichs in der Datei.</param>
        /// <param name="collection">Die Ziel-Eigenschaftenliste.</param>
        private void GetUserSettings(string configFilePath, string specialSettingsName, ref SettingsPropertyValueCollection collection) {
            SettingsManager.Load(configFilePath, specialSettingsName);
            foreach (SettingsPropertyValue value in collection) {
                if (SettingsPropertyUtil.IsUserScopeSettings(value.Property)) {
                    // Settings absent from the file keep the value from before, i.e. the default
                    // or the local-file value.
                    value.SerializedValue = SettingsManager.GetSettingValue(value.Name) ?? value.SerializedValue;
                    value.IsDirty = false;
                }
            }
        }
   }
}

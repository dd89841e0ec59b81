using System;
using System.Configuration;

namespace Evvovik.Quatato.Utilities.Settings {
    /// <summary>
    /// Hilfsmethoden zum Prüfen der Attribute von Settings-Eigenschaften.
    /// </summary>
    public static class SettingsPropertyUtil {
        /// <summary>
        /// Kennt die übergebene Settings-Eigenschaft einen bestimmten Kontexttyp ?
        /// </summary>
        /// <param name="property">Die Eigenschaft, die geprüft werden soll.</param>
        /// <param name="type">Der zu prüfende Typ.</param>
        /// <returns>Ist die Eigenschaft von dem übergebenem Typ, dann true.</returns>
        public static bool AttributeExists(SettingsProperty property, Type type) {
            // Matches on the exact runtime type, so attributes derived from the given type are not
            // found.
            foreach (System.Collections.DictionaryEntry item in property.Attributes) {
                if (item.Value.GetType() == type) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Kennt die übergebene Settingseigenschaft den Anwendungsscope?
        /// </summary>
        /// <param name="property">Die Eigenschaft, die geprüft werden soll.</param>
        /// <returns>Kennt die Eigenschaft einen Anwendungsscope, dann true.</returns>
        public static bool IsApplicationScopeSettings(SettingsProperty property) {
            return AttributeExists(property, typeof(ApplicationScopedSettingAttribute));
        }

        /// <summary>
        /// Kennt die übergebene Settingseigenschaft das Roaming?
        /// </summary>
        /// <param name="property">Die Eigenschaft, die geprüft werden soll.</param>
        /// <returns>Ist die Eigenschaft das Roaming, dann true.</returns>
        public static bool IsRoamingSettings(SettingsProperty property) {
            // Any SettingsManageabilityAttribute counts as roaming, without checking its
            // Manageability value.
            return AttributeExists(property, typeof(SettingsManageabilityAttribute));
        }
        
        /// <summary>
        /// Kennt die übergebene Settingseigenschaft den Nutzerscope?
        /// </summary>
        /// <param name="property">Die Eigenschaft, die geprüft werden soll.</param>
        /// <returns>Kennt die Eigenschaft einen Nutzerscope, dann true.</returns>
        public static bool IsUserScopeSettings(SettingsProperty property) {
            // A property with neither scope attribute is never filled from the user files.
            return AttributeExists(property, typeof(UserScopedSettingAttribute));
        }
    }
}

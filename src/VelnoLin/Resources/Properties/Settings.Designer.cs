namespace VelnoLin.Resources.Properties {

    /// <summary>
    /// Strongly typed settings class.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Returns a singleton instance of the settings class with property change
        /// event support
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}

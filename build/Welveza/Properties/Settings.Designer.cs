namespace WELVEZA.Properties {
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
  internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
    private static Settings defaultInstance;
    
    /// <summary>
    /// Gets the default settings instance.
    /// </summary>
    public static Settings Default {
        get {
            return defaultInstance;
        }
    }
    
    public Settings() {
    }

    static Settings() {
      defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
    }
  }
}

namespace Evvovik.Export.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the export,
    ///   read from Resources.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Export.Resources.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string ChooseExportFolderMessage {
            get {
                return ResourceManager.GetString("ChooseExportFolderMessage", resourceCulture);
            }
        }

        public static string EMailExportDescription {
            get {
                return ResourceManager.GetString("EMailExportDescription", resourceCulture);
            }
        }

        public static string EMailExportHeading {
            get {
                return ResourceManager.GetString("EMailExportHeading", resourceCulture);
            }
        }

        public static string EMailExportName {
            get {
                return ResourceManager.GetString("EMailExportName", resourceCulture);
            }
        }

        public static string EMailExportOptionsViewTitle {
            get {
                return ResourceManager.GetString("EMailExportOptionsViewTitle", resourceCulture);
            }
        }

        public static string ExportButtonTooltip {
            get {
                return ResourceManager.GetString("ExportButtonTooltip", resourceCulture);
            }
        }

        public static string ExportDirectoryNotExists {
            get {
                return ResourceManager.GetString("ExportDirectoryNotExists", resourceCulture);
            }
        }

        public static string ExportDirectoryNotSpecified {
            get {
                return ResourceManager.GetString("ExportDirectoryNotSpecified", resourceCulture);
            }
        }

        public static string ExportInProgress {
            get {
                return ResourceManager.GetString("ExportInProgress", resourceCulture);
            }
        }

        public static string ExportItemErrorText {
            get {
                return ResourceManager.GetString("ExportItemErrorText", resourceCulture);
            }
        }

        public static string ExportPluginConfigurationCategoryName {
            get {
                return ResourceManager.GetString("ExportPluginConfigurationCategoryName", resourceCulture);
            }
        }

        public static string ExportProfilesSettingsCategoryTitle {
            get {
                return ResourceManager.GetString("ExportProfilesSettingsCategoryTitle", resourceCulture);
            }
        }

        public static string ExportProgressDescription {
            get {
                return ResourceManager.GetString("ExportProgressDescription", resourceCulture);
            }
        }

        public static string ExportProgressShortDescription {
            get {
                return ResourceManager.GetString("ExportProgressShortDescription", resourceCulture);
            }
        }

        public static string ExportProgressStartDescription {
            get {
                return ResourceManager.GetString("ExportProgressStartDescription", resourceCulture);
            }
        }

        public static string FolderBrowserDialogDescription {
            get {
                return ResourceManager.GetString("FolderBrowserDialogDescription", resourceCulture);
            }
        }

        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string NoAccessRightsToExportDirectory {
            get {
                return ResourceManager.GetString("NoAccessRightsToExportDirectory", resourceCulture);
            }
        }

        public static string NoExportItemsSelected {
            get {
                return ResourceManager.GetString("NoExportItemsSelected", resourceCulture);
            }
        }

        public static string NoMapiClientFound {
            get {
                return ResourceManager.GetString("NoMapiClientFound", resourceCulture);
            }
        }

        public static string ProfileNameError {
            get {
                return ResourceManager.GetString("ProfileNameError", resourceCulture);
            }
        }

        public static string RasterImageExportDescription {
            get {
                return ResourceManager.GetString("RasterImageExportDescription", resourceCulture);
            }
        }

        public static string RasterImageExportHeading {
            get {
                return ResourceManager.GetString("RasterImageExportHeading", resourceCulture);
            }
        }

        public static string RasterImageExportName {
            get {
                return ResourceManager.GetString("RasterImageExportName", resourceCulture);
            }
        }

        public static string RasterImageExportOptionsViewTitle {
            get {
                return ResourceManager.GetString("RasterImageExportOptionsViewTitle", resourceCulture);
            }
        }

        public static string RasterImageExportOverwriteDialogOptionOverwrite {
            get {
                return ResourceManager.GetString("RasterImageExportOverwriteDialogOptionOverwrite", resourceCulture);
            }
        }

        public static string RasterImageExportOverwriteDialogOptionSkip {
            get {
                return ResourceManager.GetString("RasterImageExportOverwriteDialogOptionSkip", resourceCulture);
            }
        }

        public static string RasterImageExportOverwriteDialogQuestion {
            get {
                return ResourceManager.GetString("RasterImageExportOverwriteDialogQuestion", resourceCulture);
            }
        }

        public static string RenderProgressDescription {
            get {
                return ResourceManager.GetString("RenderProgressDescription", resourceCulture);
            }
        }

        public static string RenderProgressShortDescription {
            get {
                return ResourceManager.GetString("RenderProgressShortDescription", resourceCulture);
            }
        }

        public static string RenderProgressStartDescription {
            get {
                return ResourceManager.GetString("RenderProgressStartDescription", resourceCulture);
            }
        }

        public static string SettingsImage2DTitle {
            get {
                return ResourceManager.GetString("SettingsImage2DTitle", resourceCulture);
            }
        }

        public static string SettingsSectionLongTitle {
            get {
                return ResourceManager.GetString("SettingsSectionLongTitle", resourceCulture);
            }
        }

        public static string SettingsSectionTitle {
            get {
                return ResourceManager.GetString("SettingsSectionTitle", resourceCulture);
            }
        }

        public static string UndefinedOutputProfile {
            get {
                return ResourceManager.GetString("UndefinedOutputProfile", resourceCulture);
            }
        }
    }
}

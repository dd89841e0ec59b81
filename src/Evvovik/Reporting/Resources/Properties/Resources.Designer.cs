namespace Evvovik.Reporting.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the printing,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Reporting.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string ErrorRenderSize {
            get {
                return ResourceManager.GetString("ErrorRenderSize", resourceCulture);
            }
        }

        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string Label_ToolbarTitle {
            get {
                return ResourceManager.GetString("Label_ToolbarTitle", resourceCulture);
            }
        }

        public static string PrintAction_StandardPrinter_Image {
            get {
                return ResourceManager.GetString("PrintAction_StandardPrinter_Image", resourceCulture);
            }
        }

        public static string PrintAction_StandardPrinter_Workspace {
            get {
                return ResourceManager.GetString("PrintAction_StandardPrinter_Workspace", resourceCulture);
            }
        }

        public static string PrintErrorGeneral {
            get {
                return ResourceManager.GetString("PrintErrorGeneral", resourceCulture);
            }
        }

        public static string PrintError_NoPrinter {
            get {
                return ResourceManager.GetString("PrintError_NoPrinter", resourceCulture);
            }
        }

        public static string PrintError_PrintSystemException {
            get {
                return ResourceManager.GetString("PrintError_PrintSystemException", resourceCulture);
            }
        }

        public static string PrintingToolbar_PrinterCategoryDisplayName {
            get {
                return ResourceManager.GetString("PrintingToolbar_PrinterCategoryDisplayName", resourceCulture);
            }
        }

        public static string PrintingToolbar_PrinterSettingsCategoryDisplayName {
            get {
                return ResourceManager.GetString("PrintingToolbar_PrinterSettingsCategoryDisplayName", resourceCulture);
            }
        }

        public static string Template_DoseAreaProduct {
            get {
                return ResourceManager.GetString("Template_DoseAreaProduct", resourceCulture);
            }
        }

        public static string ToolTip_DisabledAnonymizedPatientInfoWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledAnonymizedPatientInfoWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledFitToWholePageWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledFitToWholePageWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledFitToWidthWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledFitToWidthWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledShowActualSizeWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledShowActualSizeWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledZoomInWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledZoomInWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledZoomOutWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledZoomOutWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledAnonymizedPatientInfoWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledAnonymizedPatientInfoWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledFitToWholePageWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledFitToWholePageWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledFitToWidthWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledFitToWidthWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledShowActualSizeWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledShowActualSizeWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledZoomInWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledZoomInWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledZoomOutWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledZoomOutWidget", resourceCulture);
            }
        }
    }
}

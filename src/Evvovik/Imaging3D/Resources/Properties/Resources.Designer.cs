namespace Evvovik.Imaging3D.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the 3D examination,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Imaging3D.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string ExaminationDeskFriendlyTypeName {
            get {
                return ResourceManager.GetString("ExaminationDeskFriendlyTypeName", resourceCulture);
            }
        }

        public static string ExaminationDeskFriendlyTypeNameWithHyphen {
            get {
                return ResourceManager.GetString("ExaminationDeskFriendlyTypeNameWithHyphen", resourceCulture);
            }
        }

        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string HideInspectionWindow {
            get {
                return ResourceManager.GetString("HideInspectionWindow", resourceCulture);
            }
        }

        public static string InspectionWindowToolTip {
            get {
                return ResourceManager.GetString("InspectionWindowToolTip", resourceCulture);
            }
        }

        public static string ShowInspectionWindow {
            get {
                return ResourceManager.GetString("ShowInspectionWindow", resourceCulture);
            }
        }

        public static string Title_Toolbar {
            get {
                return ResourceManager.GetString("Title_Toolbar", resourceCulture);
            }
        }

        public static string Tooltip_DisabledChangeViewToApPaWidget {
            get {
                return ResourceManager.GetString("Tooltip_DisabledChangeViewToApPaWidget", resourceCulture);
            }
        }

        public static string Tooltip_DisabledChangeViewToGalaxisWidget {
            get {
                return ResourceManager.GetString("Tooltip_DisabledChangeViewToGalaxisWidget", resourceCulture);
            }
        }

        public static string Tooltip_DisabledChangeViewToLateralWidget {
            get {
                return ResourceManager.GetString("Tooltip_DisabledChangeViewToLateralWidget", resourceCulture);
            }
        }

        public static string Tooltip_DisabledChangeViewToMprWidget {
            get {
                return ResourceManager.GetString("Tooltip_DisabledChangeViewToMprWidget", resourceCulture);
            }
        }

        public static string Tooltip_DisabledViewIn3DExamination {
            get {
                return ResourceManager.GetString("Tooltip_DisabledViewIn3DExamination", resourceCulture);
            }
        }

        public static string Tooltip_EnabledChangeViewToApPaWidget {
            get {
                return ResourceManager.GetString("Tooltip_EnabledChangeViewToApPaWidget", resourceCulture);
            }
        }

        public static string Tooltip_EnabledChangeViewToGalaxisWidget {
            get {
                return ResourceManager.GetString("Tooltip_EnabledChangeViewToGalaxisWidget", resourceCulture);
            }
        }

        public static string Tooltip_EnabledChangeViewToLateralWidget {
            get {
                return ResourceManager.GetString("Tooltip_EnabledChangeViewToLateralWidget", resourceCulture);
            }
        }

        public static string Tooltip_EnabledChangeViewToMprWidget {
            get {
                return ResourceManager.GetString("Tooltip_EnabledChangeViewToMprWidget", resourceCulture);
            }
        }

        public static string Tooltip_EnabledViewIn3DExamination {
            get {
                return ResourceManager.GetString("Tooltip_EnabledViewIn3DExamination", resourceCulture);
            }
        }
    }
}

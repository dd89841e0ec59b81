namespace Evvovik.Reporting.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the icon addresses of the print preview,
    ///   read from UIResources.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class UIResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal UIResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Reporting.Resources.Properties.UIResources", typeof(UIResources).Assembly);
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

        public static string Icon_AnonymizedPatientInfoWidget {
            get {
                return ResourceManager.GetString("Icon_AnonymizedPatientInfoWidget", resourceCulture);
            }
        }

        public static string Icon_ShowActualSize {
            get {
                return ResourceManager.GetString("Icon_ShowActualSize", resourceCulture);
            }
        }

        public static string Icon_ShowFitToWidth {
            get {
                return ResourceManager.GetString("Icon_ShowFitToWidth", resourceCulture);
            }
        }

        public static string Icon_ShowFitWholePage {
            get {
                return ResourceManager.GetString("Icon_ShowFitWholePage", resourceCulture);
            }
        }

        public static string Icon_ZoomInWidget {
            get {
                return ResourceManager.GetString("Icon_ZoomInWidget", resourceCulture);
            }
        }

        public static string Icon_ZoomOutWidget {
            get {
                return ResourceManager.GetString("Icon_ZoomOutWidget", resourceCulture);
            }
        }
    }
}

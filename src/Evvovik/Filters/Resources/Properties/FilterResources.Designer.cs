namespace Evvovik.Filters.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the names of the image filters,
    ///   read from FilterResources.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class FilterResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal FilterResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.FilterResources", typeof(FilterResources).Assembly);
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

        public static string FilterName_Blur {
            get {
                return ResourceManager.GetString("FilterName_Blur", resourceCulture);
            }
        }

        public static string FilterName_NoiseReduction {
            get {
                return ResourceManager.GetString("FilterName_NoiseReduction", resourceCulture);
            }
        }

        public static string FilterName_OptimizationContrast {
            get {
                return ResourceManager.GetString("FilterName_OptimizationContrast", resourceCulture);
            }
        }

        public static string FilterName_Relief {
            get {
                return ResourceManager.GetString("FilterName_Relief", resourceCulture);
            }
        }

        public static string FilterName_Sharpen {
            get {
                return ResourceManager.GetString("FilterName_Sharpen", resourceCulture);
            }
        }
    }
}

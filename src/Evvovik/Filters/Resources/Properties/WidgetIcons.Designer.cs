namespace Evvovik.Filters.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the icon addresses of the filter widgets,
    ///   read from WidgetIcons.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WidgetIcons {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal WidgetIcons() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.WidgetIcons", typeof(WidgetIcons).Assembly);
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

        public static string Icon_GaussianBlurCommandWidget {
            get {
                return ResourceManager.GetString("Icon_GaussianBlurCommandWidget", resourceCulture);
            }
        }

        public static string Icon_NoiseReductionCommandWidget {
            get {
                return ResourceManager.GetString("Icon_NoiseReductionCommandWidget", resourceCulture);
            }
        }

        public static string Icon_OptimizationContrastCommandWidget {
            get {
                return ResourceManager.GetString("Icon_OptimizationContrastCommandWidget", resourceCulture);
            }
        }

        public static string Icon_ReliefCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ReliefCommandWidget", resourceCulture);
            }
        }

        public static string Icon_ResetFilterCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ResetFilterCommandWidget", resourceCulture);
            }
        }

        public static string Icon_SharpenCommandWidget {
            get {
                return ResourceManager.GetString("Icon_SharpenCommandWidget", resourceCulture);
            }
        }
    }
}

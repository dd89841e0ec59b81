namespace Evvovik.Filters.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the tooltips of the filter widgets,
    ///   read from WidgetResources.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WidgetResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal WidgetResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Filters.Resources.Properties.WidgetResources", typeof(WidgetResources).Assembly);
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

        public static string ToolTip_DisabledLowpassCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledLowpassCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledNoiseReductionCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledNoiseReductionCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledOptimizationContrastCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledOptimizationContrastCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledReliefCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledReliefCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledSharpenCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledSharpenCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledLowpassCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledLowpassCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledNoiseReductionCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledNoiseReductionCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledOptimizationContrastCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledOptimizationContrastCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledReliefCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledReliefCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledResetFilterCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledResetFilterCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledSharpenCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledSharpenCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_NoFilterApplied_DisabledResetFilterCommandWidget", resourceCulture);
            }
        }
    }
}

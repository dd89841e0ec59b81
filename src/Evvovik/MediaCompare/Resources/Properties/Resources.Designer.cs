namespace Evvovik.MediaCompare.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the media compare desk,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.MediaCompare.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string ErrDisplayingMedia {
            get {
                return ResourceManager.GetString("ErrDisplayingMedia", resourceCulture);
            }
        }

        public static string FriendlyTypeName {
            get {
                return ResourceManager.GetString("FriendlyTypeName", resourceCulture);
            }
        }

        public static string FriendlyTypeNameWithHyphen {
            get {
                return ResourceManager.GetString("FriendlyTypeNameWithHyphen", resourceCulture);
            }
        }

        public static string Label_ReleaseSynchronizeViews {
            get {
                return ResourceManager.GetString("Label_ReleaseSynchronizeViews", resourceCulture);
            }
        }

        public static string Label_SynchronizeViews {
            get {
                return ResourceManager.GetString("Label_SynchronizeViews", resourceCulture);
            }
        }

        public static string Title_Toolbar {
            get {
                return ResourceManager.GetString("Title_Toolbar", resourceCulture);
            }
        }

        public static string Tooltip_DisabledViewInCompare {
            get {
                return ResourceManager.GetString("Tooltip_DisabledViewInCompare", resourceCulture);
            }
        }

        public static string Tooltip_EnabledViewInCompare {
            get {
                return ResourceManager.GetString("Tooltip_EnabledViewInCompare", resourceCulture);
            }
        }

        public static string Tooltip_SynchronizeViews {
            get {
                return ResourceManager.GetString("Tooltip_SynchronizeViews", resourceCulture);
            }
        }
    }
}

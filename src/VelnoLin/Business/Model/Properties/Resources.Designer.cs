namespace VelnoLin.Business.Model.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the locking,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoLin.Business.Model.Properties.Resources", typeof(Resources).Assembly);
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

        public static string DEFAULT_INVALID_NAME_REPLACEMENT {
            get {
                return ResourceManager.GetString("DEFAULT_INVALID_NAME_REPLACEMENT", resourceCulture);
            }
        }

        public static string DEFAULT_LOCK_EXCEPTION_MESSAGE {
            get {
                return ResourceManager.GetString("DEFAULT_LOCK_EXCEPTION_MESSAGE", resourceCulture);
            }
        }

        public static string DEFAULT_LOCK_WARNING_TEXT {
            get {
                return ResourceManager.GetString("DEFAULT_LOCK_WARNING_TEXT", resourceCulture);
            }
        }

        public static string INVALID_CLIENT_ID {
            get {
                return ResourceManager.GetString("INVALID_CLIENT_ID", resourceCulture);
            }
        }
    }
}

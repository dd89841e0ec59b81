namespace Evvovik.MediaRelocation.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the progress texts of the media relocation,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.MediaRelocation.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string CheckOutsourcingFileAccessMessage {
            get {
                return ResourceManager.GetString("CheckOutsourcingFileAccessMessage", resourceCulture);
            }
        }

        public static string MigrationProgressLongMessage {
            get {
                return ResourceManager.GetString("MigrationProgressLongMessage", resourceCulture);
            }
        }

        public static string MigrationProgressMessage {
            get {
                return ResourceManager.GetString("MigrationProgressMessage", resourceCulture);
            }
        }

        public static string RelocatingDirectoryMessage {
            get {
                return ResourceManager.GetString("RelocatingDirectoryMessage", resourceCulture);
            }
        }

        public static string RelocatingFileMessage {
            get {
                return ResourceManager.GetString("RelocatingFileMessage", resourceCulture);
            }
        }

        public static string RelocationProgressMessage {
            get {
                return ResourceManager.GetString("RelocationProgressMessage", resourceCulture);
            }
        }
    }
}

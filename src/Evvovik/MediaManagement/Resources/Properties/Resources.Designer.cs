namespace Evvovik.MediaManagement.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the media management,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.MediaManagement.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string Error_SessionNameAlreadyExists {
            get {
                return ResourceManager.GetString("Error_SessionNameAlreadyExists", resourceCulture);
            }
        }

        public static string Error_SessionNameShouldNotBeEmpty {
            get {
                return ResourceManager.GetString("Error_SessionNameShouldNotBeEmpty", resourceCulture);
            }
        }

        public static string Headline_MediaView {
            get {
                return ResourceManager.GetString("Headline_MediaView", resourceCulture);
            }
        }

        public static string Headline_SessionView {
            get {
                return ResourceManager.GetString("Headline_SessionView", resourceCulture);
            }
        }

        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string Label_SortCreated {
            get {
                return ResourceManager.GetString("Label_SortCreated", resourceCulture);
            }
        }

        public static string Label_SortLastModified {
            get {
                return ResourceManager.GetString("Label_SortLastModified", resourceCulture);
            }
        }

        public static string Label_SwitchToSession {
            get {
                return ResourceManager.GetString("Label_SwitchToSession", resourceCulture);
            }
        }

        public static string Label_SwitchToTimeLine {
            get {
                return ResourceManager.GetString("Label_SwitchToTimeLine", resourceCulture);
            }
        }

        public static string OpenSessionShortText {
            get {
                return ResourceManager.GetString("OpenSessionShortText", resourceCulture);
            }
        }

        public static string TimelineSwitchToMedia_Tooltip {
            get {
                return ResourceManager.GetString("TimelineSwitchToMedia_Tooltip", resourceCulture);
            }
        }

        public static string TimelineSwitchToSessions_Tooltip {
            get {
                return ResourceManager.GetString("TimelineSwitchToSessions_Tooltip", resourceCulture);
            }
        }

        public static string Tooltip_SessionIsOpened {
            get {
                return ResourceManager.GetString("Tooltip_SessionIsOpened", resourceCulture);
            }
        }
    }
}

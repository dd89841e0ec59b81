namespace Evvovik.MediaDisplay.Resources.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the texts of the light desk,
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.MediaDisplay.Resources.Properties.Resources", typeof(Resources).Assembly);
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

        public static string DisabledHideMediaContextMenuTooltip {
            get {
                return ResourceManager.GetString("DisabledHideMediaContextMenuTooltip", resourceCulture);
            }
        }

        public static string DisabledSwapImagesContextMenuTooltip {
            get {
                return ResourceManager.GetString("DisabledSwapImagesContextMenuTooltip", resourceCulture);
            }
        }

        public static string ErrDisplayingMedia {
            get {
                return ResourceManager.GetString("ErrDisplayingMedia", resourceCulture);
            }
        }

        public static string FrameCloseCommandTooltip {
            get {
                return ResourceManager.GetString("FrameCloseCommandTooltip", resourceCulture);
            }
        }

        public static string HelpTitle {
            get {
                return ResourceManager.GetString("HelpTitle", resourceCulture);
            }
        }

        public static string HideMediaContextMenu {
            get {
                return ResourceManager.GetString("HideMediaContextMenu", resourceCulture);
            }
        }

        public static string HideMediaContextMenuTooltip {
            get {
                return ResourceManager.GetString("HideMediaContextMenuTooltip", resourceCulture);
            }
        }

        public static string LightDeskFriendlyTypeName {
            get {
                return ResourceManager.GetString("LightDeskFriendlyTypeName", resourceCulture);
            }
        }

        public static string LightDeskFriendlyTypeNameWithHyphen {
            get {
                return ResourceManager.GetString("LightDeskFriendlyTypeNameWithHyphen", resourceCulture);
            }
        }

        public static string ObjectBrowser {
            get {
                return ResourceManager.GetString("ObjectBrowser", resourceCulture);
            }
        }

        public static string ProgressLoadingMedia {
            get {
                return ResourceManager.GetString("ProgressLoadingMedia", resourceCulture);
            }
        }

        public static string SwapImagesContextMenu {
            get {
                return ResourceManager.GetString("SwapImagesContextMenu", resourceCulture);
            }
        }

        public static string SwapImagesContextMenuTooltip {
            get {
                return ResourceManager.GetString("SwapImagesContextMenuTooltip", resourceCulture);
            }
        }

        public static string Title_Toolbar {
            get {
                return ResourceManager.GetString("Title_Toolbar", resourceCulture);
            }
        }

        public static string ToolTip_DisabledAutoLayoutCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledAutoLayoutCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledChangeMediaFrameTypeWidgetCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledChangeMediaFrameTypeWidgetCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_DisabledTogglePositionGuideWidget {
            get {
                return ResourceManager.GetString("ToolTip_DisabledTogglePositionGuideWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnableAutoLayoutCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnableAutoLayoutCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledChangeMediaFrameTypeWidgetCommandWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledChangeMediaFrameTypeWidgetCommandWidget", resourceCulture);
            }
        }

        public static string ToolTip_EnabledTogglePositionGuideWidget {
            get {
                return ResourceManager.GetString("ToolTip_EnabledTogglePositionGuideWidget", resourceCulture);
            }
        }

        public static string UnHideMediaContextMenu {
            get {
                return ResourceManager.GetString("UnHideMediaContextMenu", resourceCulture);
            }
        }

        public static string ViewIn {
            get {
                return ResourceManager.GetString("ViewIn", resourceCulture);
            }
        }

        public static string WarnOpenViewset {
            get {
                return ResourceManager.GetString("WarnOpenViewset", resourceCulture);
            }
        }
    }
}

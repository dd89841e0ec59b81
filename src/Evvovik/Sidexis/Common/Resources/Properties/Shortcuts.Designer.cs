namespace Evvovik.Sidexis.Common.Resources.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Shortcuts
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Shortcuts()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.Shortcuts", typeof(Shortcuts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string CancelCommand_Shortcut {
            get {
                return ResourceManager.GetString("CancelCommand_Shortcut", resourceCulture);
            }
        }
        
        public static string CloseCurrentWorkspace_Shortcut {
            get {
                return ResourceManager.GetString("CloseCurrentWorkspace_Shortcut", resourceCulture);
            }
        }

      public static string CurrentFrameMaximize {
            get {
                return ResourceManager.GetString("CurrentFrameMaximize", resourceCulture);
            }
        }

        public static string CurrentFrameMoveDown {
            get {
                return ResourceManager.GetString("CurrentFrameMoveDown", resourceCulture);
            }
        }

        public static string CurrentFrameMoveLeft {
            get {
                return ResourceManager.GetString("CurrentFrameMoveLeft", resourceCulture);
            }
        }

        public static string CurrentFrameMoveRight {
            get {
                return ResourceManager.GetString("CurrentFrameMoveRight", resourceCulture);
            }
        }

        public static string CurrentFrameMoveUp {
            get {
                return ResourceManager.GetString("CurrentFrameMoveUp", resourceCulture);
            }
        }

        public static string CurrentFrameRenderToClipboard {
            get {
                return ResourceManager.GetString("CurrentFrameRenderToClipboard", resourceCulture);
            }
        }

        public static string CurrentFrameRotateClockwise {
            get {
                return ResourceManager.GetString("CurrentFrameRotateClockwise", resourceCulture);
            }
        }

        public static string CurrentFrameRotateCounterClockwise {
            get {
                return ResourceManager.GetString("CurrentFrameRotateCounterClockwise", resourceCulture);
            }
        }

        public static string CurrentFrameScrollDown {
            get {
                return ResourceManager.GetString("CurrentFrameScrollDown", resourceCulture);
            }
        }

        public static string CurrentFrameScrollUp {
            get {
                return ResourceManager.GetString("CurrentFrameScrollUp", resourceCulture);
            }
        }

        public static string CurrentFrameToggleMaximize {
            get {
                return ResourceManager.GetString("CurrentFrameToggleMaximize", resourceCulture);
            }
        }

        public static string CurrentFrameZoomIn {
            get {
                return ResourceManager.GetString("CurrentFrameZoomIn", resourceCulture);
            }
        }

        public static string CurrentFrameZoomOut {
            get {
                return ResourceManager.GetString("CurrentFrameZoomOut", resourceCulture);
            }
        }

        public static string MaximizedFrameDemaximize {
            get {
                return ResourceManager.GetString("MaximizedFrameDemaximize", resourceCulture);
            }
        }

        public static string NextFrame {
            get {
                return ResourceManager.GetString("NextFrame", resourceCulture);
            }
        }

        public static string PrintFrame {
            get {
                return ResourceManager.GetString("PrintFrame", resourceCulture);
            }
        }

        public static string RemoveSelectedMeasurement {
            get {
                return ResourceManager.GetString("RemoveSelectedMeasurement", resourceCulture);
            }
        }
    }
}

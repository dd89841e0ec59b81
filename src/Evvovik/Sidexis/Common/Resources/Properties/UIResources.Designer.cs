namespace Evvovik.Sidexis.Common.Resources.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public  class UIResources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.UIResources", typeof(UIResources).Assembly);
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
        
        public static string Icon_2DView {
            get {
                return ResourceManager.GetString("Icon_2DView", resourceCulture);
            }
        }
        
        public static string Icon_3DView {
            get {
                return ResourceManager.GetString("Icon_3DView", resourceCulture);
            }
        }
        
        public static string Icon_AxialSliceView {
            get {
                return ResourceManager.GetString("Icon_AxialSliceView", resourceCulture);
            }
        }
        
        public static string Icon_CephAPView {
            get {
                return ResourceManager.GetString("Icon_CephAPView", resourceCulture);
            }
        }
        
        public static string Icon_CephLateralView {
            get {
                return ResourceManager.GetString("Icon_CephLateralView", resourceCulture);
            }
        }
        
        public static string Icon_CephPAView {
            get {
                return ResourceManager.GetString("Icon_CephPAView", resourceCulture);
            }
        }
        
        public static string Icon_CoronalSliceView {
            get {
                return ResourceManager.GetString("Icon_CoronalSliceView", resourceCulture);
            }
        }
        
        public static string Icon_EndoView {
            get {
                return ResourceManager.GetString("Icon_EndoView", resourceCulture);
            }
        }
        
        public static string Icon_LSAView {
            get {
                return ResourceManager.GetString("Icon_LSAView", resourceCulture);
            }
        }
        
        public static string Icon_MprView {
            get {
                return ResourceManager.GetString("Icon_MprView", resourceCulture);
            }
        }
        
        public static string Icon_PanoramaView {
            get {
                return ResourceManager.GetString("Icon_PanoramaView", resourceCulture);
            }
        }
        
        public static string Icon_SagittalSliceView {
            get {
                return ResourceManager.GetString("Icon_SagittalSliceView", resourceCulture);
            }
        }
        
        public static string Icon_TSAView {
            get {
                return ResourceManager.GetString("Icon_TSAView", resourceCulture);
            }
        }
        
        public static string PackUri_ApplicationIcon {
            get {
                return ResourceManager.GetString("PackUri_ApplicationIcon", resourceCulture);
            }
        }
        
        public static string PackUri_MainWindowIcon {
            get {
                return ResourceManager.GetString("PackUri_MainWindowIcon", resourceCulture);
            }
        }
    }
}

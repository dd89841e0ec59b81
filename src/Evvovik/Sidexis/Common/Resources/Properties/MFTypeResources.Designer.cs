namespace Evvovik.Sidexis.Common.Resources.Properties
{
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Nachschlagen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MFTypeResources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MFTypeResources()
        {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.MFTypeResources", typeof(MFTypeResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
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
        
        public static string Label_Perspective3D {
            get {
                return ResourceManager.GetString("Label_Perspective3D", resourceCulture);
            }
        }

        public static string Label_Panorama {
            get {
                return ResourceManager.GetString("Label_Panorama", resourceCulture);
            }
        }

        public static string Label_RasterImage {
            get {
                return ResourceManager.GetString("Label_RasterImage", resourceCulture);
            }
        }

        public static string ContextMenu_Tooltip_ChangeProjection {
            get {
                return ResourceManager.GetString("ContextMenu_Tooltip_ChangeProjection", resourceCulture);
            }
        }
        
        public static string Label_Ceph {
            get {
                return ResourceManager.GetString("Label_Ceph", resourceCulture);
            }
        }
        
        public static string Label_Ceph_Frontal {
            get {
                return ResourceManager.GetString("Label_Ceph_Frontal", resourceCulture);
            }
        }
        
        public static string Label_Ceph_Frontal_AP {
            get {
                return ResourceManager.GetString("Label_Ceph_Frontal_AP", resourceCulture);
            }
        }
        
        public static string Label_Ceph_Frontal_PA {
            get {
                return ResourceManager.GetString("Label_Ceph_Frontal_PA", resourceCulture);
            }
        }
        
        public static string Label_Ceph_Lateral {
            get {
                return ResourceManager.GetString("Label_Ceph_Lateral", resourceCulture);
            }
        }

        public static string Label_Ceph_Lateral_FromLeft {
            get {
                return ResourceManager.GetString("Label_Ceph_Lateral_FromLeft", resourceCulture);
            }
        }

        public static string Label_Ceph_Lateral_FromRight {
            get {
                return ResourceManager.GetString("Label_Ceph_Lateral_FromRight", resourceCulture);
            }
        }

        public static string Label_Slice_Axial {
            get {
                return ResourceManager.GetString("Label_Slice_Axial", resourceCulture);
            }
        }
        
        public static string Label_Slice {
            get {
                return ResourceManager.GetString("Label_Slice", resourceCulture);
            }
        }
        
        public static string Label_Slice_Axial_FromAbove {
            get {
                return ResourceManager.GetString("Label_Slice_Axial_FromAbove", resourceCulture);
            }
        }
        
        public static string Label_Slice_Axial_FromBelow {
            get {
                return ResourceManager.GetString("Label_Slice_Axial_FromBelow", resourceCulture);
            }
        }
        
        public static string Label_Slice_Coronal {
            get {
                return ResourceManager.GetString("Label_Slice_Coronal", resourceCulture);
            }
        }
        
        public static string Label_Slice_Coronal_FromBack {
            get {
                return ResourceManager.GetString("Label_Slice_Coronal_FromBack", resourceCulture);
            }
        }
        
        public static string Label_Slice_Coronal_FromFront {
            get {
                return ResourceManager.GetString("Label_Slice_Coronal_FromFront", resourceCulture);
            }
        }
        
        public static string Label_Slice_LSA {
            get {
                return ResourceManager.GetString("Label_Slice_LSA", resourceCulture);
            }
        }
        
        public static string Label_Slice_Sagittal {
            get {
                return ResourceManager.GetString("Label_Slice_Sagittal", resourceCulture);
            }
        }
        
        public static string Label_Slice_Sagittal_FromLeft {
            get {
                return ResourceManager.GetString("Label_Slice_Sagittal_FromLeft", resourceCulture);
            }
        }
        
        public static string Label_Slice_Sagittal_FromRight {
            get {
                return ResourceManager.GetString("Label_Slice_Sagittal_FromRight", resourceCulture);
            }
        }
        
        public static string Label_Slice_TSA {
            get {
                return ResourceManager.GetString("Label_Slice_TSA", resourceCulture);
            }
        }
    }
}

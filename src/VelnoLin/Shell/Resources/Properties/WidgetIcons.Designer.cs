namespace VelnoLin.Shell.Resources.Properties
{
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Von der StronglyTypedResourceBuilder-Klasse
    // über ein Werkzeug wie ResGen oder Visual Studio automatisch generiert.
    // Zum Hinzufügen oder Entfernen eines Members die .ResX-Datei bearbeiten und dann ResGen
    // mit der /str-Option erneut ausführen oder das VS-Projekt neu generieren.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class WidgetIcons {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WidgetIcons() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoLin.Shell.Resources.Properties.WidgetIcons", typeof(WidgetIcons).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Setzt die Thread.CurrentUICulture-Eigenschaft aller
        ///   Ressourcenzuordnungen, die mithilfe dieser stark typisierten Ressourcenklasse durchgeführt werden.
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
        
        public static string Icon_DensityMeasurement {
            get {
                return ResourceManager.GetString("Icon_DensityMeasurement", resourceCulture);
            }
        }
        
        public static string Icon_MultipleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("Icon_MultipleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_MultipleImagePrintCommandWidgetTb {
            get {
                return ResourceManager.GetString("Icon_MultipleImagePrintCommandWidgetTb", resourceCulture);
            }
        }
        
        public static string Icon_ResetBrightnessContrastCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ResetBrightnessContrastCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_SingleImagePrintCommandWidget {
            get {
                return ResourceManager.GetString("Icon_SingleImagePrintCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_SingleImagePrintCommandWidgetTb {
            get {
                return ResourceManager.GetString("Icon_SingleImagePrintCommandWidgetTb", resourceCulture);
            }
        }
        
        public static string Icon_ToggleAdjustmentModeCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleAdjustmentModeCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_ToggleAngleMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleAngleMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_ToggleClipping3DCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleClipping3DCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_ToggleDistanceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleDistanceMeasurementCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_ToggleFreeLineDrawingCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleFreeLineDrawingCommandWidget", resourceCulture);
            }
        }
        
        public static string Icon_ToggleReferenceMeasurementCommandWidget {
            get {
                return ResourceManager.GetString("Icon_ToggleReferenceMeasurementCommandWidget", resourceCulture);
            }
        }
    }
}

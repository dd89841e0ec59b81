namespace Evvovik.Sidexis.Common.Resources.Properties
{
    using System;
    
    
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
    public class MediaClassificationResources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MediaClassificationResources()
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Evvovik.Sidexis.Common.Resources.Properties.MediaClassificationResources", typeof(MediaClassificationResources).Assembly);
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
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die AcceptanceTest ähnelt.
        /// </summary>
        public static string AcceptanceTest {
            get {
                return ResourceManager.GetString("AcceptanceTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ConstancyTest ähnelt.
        /// </summary>
        public static string ConstancyTest {
            get {
                return ResourceManager.GetString("ConstancyTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralMRVolume ähnelt.
        /// </summary>
        public static string ExtraoralMRVolume {
            get {
                return ResourceManager.GetString("ExtraoralMRVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralPhoto ähnelt.
        /// </summary>
        public static string ExtraoralPhoto {
            get {
                return ResourceManager.GetString("ExtraoralPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralPhotoStatus ähnelt.
        /// </summary>
        public static string ExtraoralPhotoStatus {
            get {
                return ResourceManager.GetString("ExtraoralPhotoStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralVideo ähnelt.
        /// </summary>
        public static string ExtraoralVideo {
            get {
                return ResourceManager.GetString("ExtraoralVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRay ähnelt.
        /// </summary>
        public static string ExtraoralXRay {
            get {
                return ResourceManager.GetString("ExtraoralXRay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayAxial ähnelt.
        /// </summary>
        public static string ExtraoralXRayAxial {
            get {
                return ResourceManager.GetString("ExtraoralXRayAxial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayBitewing ähnelt.
        /// </summary>
        public static string ExtraoralXRayBitewing {
            get {
                return ResourceManager.GetString("ExtraoralXRayBitewing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayCeph ähnelt.
        /// </summary>
        public static string ExtraoralXRayCeph {
            get {
                return ResourceManager.GetString("ExtraoralXRayCeph", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayCephAP ähnelt.
        /// </summary>
        public static string ExtraoralXRayCephAP {
            get {
                return ResourceManager.GetString("ExtraoralXRayCephAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayCephLateral ähnelt.
        /// </summary>
        public static string ExtraoralXRayCephLateral {
            get {
                return ResourceManager.GetString("ExtraoralXRayCephLateral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayCephPA ähnelt.
        /// </summary>
        public static string ExtraoralXRayCephPA {
            get {
                return ResourceManager.GetString("ExtraoralXRayCephPA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayCoronal ähnelt.
        /// </summary>
        public static string ExtraoralXRayCoronal {
            get {
                return ResourceManager.GetString("ExtraoralXRayCoronal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayLongitudinal ähnelt.
        /// </summary>
        public static string ExtraoralXRayLongitudinal {
            get {
                return ResourceManager.GetString("ExtraoralXRayLongitudinal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayOPG ähnelt.
        /// </summary>
        public static string ExtraoralXRayOPG {
            get {
                return ResourceManager.GetString("ExtraoralXRayOPG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRaySagittal ähnelt.
        /// </summary>
        public static string ExtraoralXRaySagittal {
            get {
                return ResourceManager.GetString("ExtraoralXRaySagittal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRaySinus ähnelt.
        /// </summary>
        public static string ExtraoralXRaySinus {
            get {
                return ResourceManager.GetString("ExtraoralXRaySinus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayTMJ ähnelt.
        /// </summary>
        public static string ExtraoralXRayTMJ {
            get {
                return ResourceManager.GetString("ExtraoralXRayTMJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayTransversal ähnelt.
        /// </summary>
        public static string ExtraoralXRayTransversal {
            get {
                return ResourceManager.GetString("ExtraoralXRayTransversal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ExtraoralXRayVolume ähnelt.
        /// </summary>
        public static string ExtraoralXRayVolume {
            get {
                return ResourceManager.GetString("ExtraoralXRayVolume", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralPhoto ähnelt.
        /// </summary>
        public static string IntraoralPhoto {
            get {
                return ResourceManager.GetString("IntraoralPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralPhotoStatus ähnelt.
        /// </summary>
        public static string IntraoralPhotoStatus {
            get {
                return ResourceManager.GetString("IntraoralPhotoStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralVideo ähnelt.
        /// </summary>
        public static string IntraoralVideo {
            get {
                return ResourceManager.GetString("IntraoralVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralXRay ähnelt.
        /// </summary>
        public static string IntraoralXRay {
            get {
                return ResourceManager.GetString("IntraoralXRay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralXRayBitewing ähnelt.
        /// </summary>
        public static string IntraoralXRayBitewing {
            get {
                return ResourceManager.GetString("IntraoralXRayBitewing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralXRayEndoSequence ähnelt.
        /// </summary>
        public static string IntraoralXRayEndoSequence {
            get {
                return ResourceManager.GetString("IntraoralXRayEndoSequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IntraoralXRayStatus ähnelt.
        /// </summary>
        public static string IntraoralXRayStatus {
            get {
                return ResourceManager.GetString("IntraoralXRayStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Photo ähnelt.
        /// </summary>
        public static string Photo {
            get {
                return ResourceManager.GetString("Photo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Planning ähnelt.
        /// </summary>
        public static string Planning {
            get {
                return ResourceManager.GetString("Planning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Service ähnelt.
        /// </summary>
        public static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Void ähnelt.
        /// </summary>
        public static string Void {
            get {
                return ResourceManager.GetString("Void", resourceCulture);
            }
        }
    }
}

/*
 * Gives typed, static access to the localized strings of the AnatomicRegionResources resource set.
 * The strings cover jaw areas, tooth groups with side and upper/lower variants, and single teeth
 * keyed by two-digit numbers. Every string property passes its own name as the key to one shared
 * ResourceManager. That manager is created on first use and then cached, alongside an optional
 * Culture override. Setting Culture changes the language of all later lookups in the process;
 * leaving it null lets each lookup follow the calling thread's current UI culture.
 */
namespace VelnoLin.Business.Model.AnatomicRegion
{
    /// <summary>
    /// The debugger treats these members as non-user code, so stepping passes over the property
    /// getters instead of entering them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class AnatomicRegionResources {
        
        /// <summary>
        /// Cached manager, null until the first read of ResourceManager; every string property
        /// below shares this one instance.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override for every lookup; null, the default, makes GetString use the current
        /// thread's UI culture at each call.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Every member is static, so an instance holds no state and is not needed for any lookup.
        /// </summary>
        internal AnatomicRegionResources() {
        }
        
        /// <summary>
        /// Hidden from default IntelliSense listings as an advanced member.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation: the manager is built only on the first access, and later reads
                // return the same object from the static field.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must equal the namespace-qualified name of the embedded
                    // resources in this assembly; if no neutral resources are found under it,
                    // GetString throws MissingManifestResourceException instead of returning a
                    // string.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoLin.Business.Model.AnatomicRegion.AnatomicRegionResources", typeof(AnatomicRegionResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property passes its own name as the lookup key; the key string, not the property
        /// name, decides what is found, so renaming one without the other breaks the link.
        /// </summary>
        internal static string Canine {
            get {
                // Lookup order, for example with a current UI culture of de-AT: the de-AT
                // resources, then de, then the neutral resources; a key absent from all of them
                // yields null rather than an exception.
                return ResourceManager.GetString("Canine", resourceCulture);
            }
        }
        
        /// <summary>
        /// Single-word group key, distinct from the numbered Tooth entries further down.
        /// </summary>
        internal static string Deciduous {
            get {
                return ResourceManager.GetString("Deciduous", resourceCulture);
            }
        }
        
        internal static string Hand {
            get {
                return ResourceManager.GetString("Hand", resourceCulture);
            }
        }
        
        internal static string Head {
            get {
                return ResourceManager.GetString("Head", resourceCulture);
            }
        }
        
        /// <summary>
        /// Incisor, Canine, Premolar and Molar are the plain group keys; their side and jaw
        /// variants are separate entries further down.
        /// </summary>
        internal static string Incisor {
            get {
                return ResourceManager.GetString("Incisor", resourceCulture);
            }
        }
        
        /// <summary>
        /// The Left*, Right*, Upper* and Lower* keys each pair a tooth group with a side or jaw.
        /// Each is its own resource entry, not Canine plus a prefix, so every variant needs its own
        /// translation.
        /// </summary>
        internal static string LeftCanine {
            get {
                return ResourceManager.GetString("LeftCanine", resourceCulture);
            }
        }
        
        internal static string LeftIncisor {
            get {
                return ResourceManager.GetString("LeftIncisor", resourceCulture);
            }
        }
        
        /// <summary>
        /// Per-side counterpart of MandibularJoints; RightMandibularJoint is its mirror key.
        /// </summary>
        internal static string LeftMandibularJoint {
            get {
                return ResourceManager.GetString("LeftMandibularJoint", resourceCulture);
            }
        }
        
        internal static string LeftMolar {
            get {
                return ResourceManager.GetString("LeftMolar", resourceCulture);
            }
        }
        
        internal static string LeftPremolar {
            get {
                return ResourceManager.GetString("LeftPremolar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Lower* keys are independent of the Mandible key; changing the text of one does not
        /// affect the other.
        /// </summary>
        internal static string LowerCanine {
            get {
                return ResourceManager.GetString("LowerCanine", resourceCulture);
            }
        }
        
        internal static string LowerIncisor {
            get {
                return ResourceManager.GetString("LowerIncisor", resourceCulture);
            }
        }
        
        internal static string LowerMolar {
            get {
                return ResourceManager.GetString("LowerMolar", resourceCulture);
            }
        }
        
        internal static string LowerPremolar {
            get {
                return ResourceManager.GetString("LowerPremolar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Mandible and Maxilla are the two jaw-level keys, kept apart from the Upper* and Lower*
        /// tooth-group keys.
        /// </summary>
        internal static string Mandible {
            get {
                return ResourceManager.GetString("Mandible", resourceCulture);
            }
        }
        
        internal static string MandibularJoints {
            get {
                return ResourceManager.GetString("MandibularJoints", resourceCulture);
            }
        }
        
        internal static string Maxilla {
            get {
                return ResourceManager.GetString("Maxilla", resourceCulture);
            }
        }
        
        internal static string Molar {
            get {
                return ResourceManager.GetString("Molar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Standalone region key with no side or jaw variants in this set.
        /// </summary>
        internal static string ParanasalSinuses {
            get {
                return ResourceManager.GetString("ParanasalSinuses", resourceCulture);
            }
        }
        
        internal static string Premolar {
            get {
                return ResourceManager.GetString("Premolar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Right* keys mirror the Left* ones one for one, so adding a group on one side needs a
        /// matching entry on the other.
        /// </summary>
        internal static string RightCanine {
            get {
                return ResourceManager.GetString("RightCanine", resourceCulture);
            }
        }
        
        internal static string RightIncisor {
            get {
                return ResourceManager.GetString("RightIncisor", resourceCulture);
            }
        }
        
        internal static string RightMandibularJoint {
            get {
                return ResourceManager.GetString("RightMandibularJoint", resourceCulture);
            }
        }
        
        internal static string RightMolar {
            get {
                return ResourceManager.GetString("RightMolar", resourceCulture);
            }
        }
        
        internal static string RightPremolar {
            get {
                return ResourceManager.GetString("RightPremolar", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys Tooth11 to Tooth48 match the 32 numbers of the factory's permanent list, in four
        /// runs of eight (11–18, 21–28, 31–38, 41–48), so there is no key ending in 9 or 0.
        /// </summary>
        internal static string Tooth11 {
            get {
                return ResourceManager.GetString("Tooth11", resourceCulture);
            }
        }
        
        internal static string Tooth12 {
            get {
                return ResourceManager.GetString("Tooth12", resourceCulture);
            }
        }
        
        internal static string Tooth13 {
            get {
                return ResourceManager.GetString("Tooth13", resourceCulture);
            }
        }
        
        internal static string Tooth14 {
            get {
                return ResourceManager.GetString("Tooth14", resourceCulture);
            }
        }
        
        internal static string Tooth15 {
            get {
                return ResourceManager.GetString("Tooth15", resourceCulture);
            }
        }
        
        internal static string Tooth16 {
            get {
                return ResourceManager.GetString("Tooth16", resourceCulture);
            }
        }
        
        internal static string Tooth17 {
            get {
                return ResourceManager.GetString("Tooth17", resourceCulture);
            }
        }
        
        internal static string Tooth18 {
            get {
                return ResourceManager.GetString("Tooth18", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second run of eight; the first digit moves from 1 to 2 while the second restarts at 1.
        /// </summary>
        internal static string Tooth21 {
            get {
                return ResourceManager.GetString("Tooth21", resourceCulture);
            }
        }
        
        internal static string Tooth22 {
            get {
                return ResourceManager.GetString("Tooth22", resourceCulture);
            }
        }
        
        internal static string Tooth23 {
            get {
                return ResourceManager.GetString("Tooth23", resourceCulture);
            }
        }
        
        internal static string Tooth24 {
            get {
                return ResourceManager.GetString("Tooth24", resourceCulture);
            }
        }
        
        internal static string Tooth25 {
            get {
                return ResourceManager.GetString("Tooth25", resourceCulture);
            }
        }
        
        internal static string Tooth26 {
            get {
                return ResourceManager.GetString("Tooth26", resourceCulture);
            }
        }
        
        internal static string Tooth27 {
            get {
                return ResourceManager.GetString("Tooth27", resourceCulture);
            }
        }
        
        internal static string Tooth28 {
            get {
                return ResourceManager.GetString("Tooth28", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third run of eight, Tooth31 to Tooth38.
        /// </summary>
        internal static string Tooth31 {
            get {
                return ResourceManager.GetString("Tooth31", resourceCulture);
            }
        }
        
        internal static string Tooth32 {
            get {
                return ResourceManager.GetString("Tooth32", resourceCulture);
            }
        }
        
        internal static string Tooth33 {
            get {
                return ResourceManager.GetString("Tooth33", resourceCulture);
            }
        }
        
        internal static string Tooth34 {
            get {
                return ResourceManager.GetString("Tooth34", resourceCulture);
            }
        }
        
        internal static string Tooth35 {
            get {
                return ResourceManager.GetString("Tooth35", resourceCulture);
            }
        }
        
        internal static string Tooth36 {
            get {
                return ResourceManager.GetString("Tooth36", resourceCulture);
            }
        }
        
        internal static string Tooth37 {
            get {
                return ResourceManager.GetString("Tooth37", resourceCulture);
            }
        }
        
        internal static string Tooth38 {
            get {
                return ResourceManager.GetString("Tooth38", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last permanent run, Tooth41 to Tooth48; the next key jumps to Tooth51.
        /// </summary>
        internal static string Tooth41 {
            get {
                return ResourceManager.GetString("Tooth41", resourceCulture);
            }
        }
        
        internal static string Tooth42 {
            get {
                return ResourceManager.GetString("Tooth42", resourceCulture);
            }
        }
        
        internal static string Tooth43 {
            get {
                return ResourceManager.GetString("Tooth43", resourceCulture);
            }
        }
        
        internal static string Tooth44 {
            get {
                return ResourceManager.GetString("Tooth44", resourceCulture);
            }
        }
        
        internal static string Tooth45 {
            get {
                return ResourceManager.GetString("Tooth45", resourceCulture);
            }
        }
        
        internal static string Tooth46 {
            get {
                return ResourceManager.GetString("Tooth46", resourceCulture);
            }
        }
        
        internal static string Tooth47 {
            get {
                return ResourceManager.GetString("Tooth47", resourceCulture);
            }
        }
        
        internal static string Tooth48 {
            get {
                return ResourceManager.GetString("Tooth48", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys Tooth51 to Tooth85 match the 20 numbers of the factory's mixed-dentition list, in
        /// four runs of five (51–55, 61–65, 71–75, 81–85), so there is no Tooth56 or Tooth86.
        /// </summary>
        internal static string Tooth51 {
            get {
                return ResourceManager.GetString("Tooth51", resourceCulture);
            }
        }
        
        internal static string Tooth52 {
            get {
                return ResourceManager.GetString("Tooth52", resourceCulture);
            }
        }
        
        internal static string Tooth53 {
            get {
                return ResourceManager.GetString("Tooth53", resourceCulture);
            }
        }
        
        internal static string Tooth54 {
            get {
                return ResourceManager.GetString("Tooth54", resourceCulture);
            }
        }
        
        internal static string Tooth55 {
            get {
                return ResourceManager.GetString("Tooth55", resourceCulture);
            }
        }
        
        /// <summary>
        /// Second run of five, Tooth61 to Tooth65.
        /// </summary>
        internal static string Tooth61 {
            get {
                return ResourceManager.GetString("Tooth61", resourceCulture);
            }
        }
        
        internal static string Tooth62 {
            get {
                return ResourceManager.GetString("Tooth62", resourceCulture);
            }
        }
        
        internal static string Tooth63 {
            get {
                return ResourceManager.GetString("Tooth63", resourceCulture);
            }
        }
        
        internal static string Tooth64 {
            get {
                return ResourceManager.GetString("Tooth64", resourceCulture);
            }
        }
        
        internal static string Tooth65 {
            get {
                return ResourceManager.GetString("Tooth65", resourceCulture);
            }
        }
        
        /// <summary>
        /// Third run of five, Tooth71 to Tooth75.
        /// </summary>
        internal static string Tooth71 {
            get {
                return ResourceManager.GetString("Tooth71", resourceCulture);
            }
        }
        
        internal static string Tooth72 {
            get {
                return ResourceManager.GetString("Tooth72", resourceCulture);
            }
        }
        
        internal static string Tooth73 {
            get {
                return ResourceManager.GetString("Tooth73", resourceCulture);
            }
        }
        
        internal static string Tooth74 {
            get {
                return ResourceManager.GetString("Tooth74", resourceCulture);
            }
        }
        
        internal static string Tooth75 {
            get {
                return ResourceManager.GetString("Tooth75", resourceCulture);
            }
        }
        
        /// <summary>
        /// Last run of five, Tooth81 to Tooth85.
        /// </summary>
        internal static string Tooth81 {
            get {
                return ResourceManager.GetString("Tooth81", resourceCulture);
            }
        }
        
        internal static string Tooth82 {
            get {
                return ResourceManager.GetString("Tooth82", resourceCulture);
            }
        }
        
        internal static string Tooth83 {
            get {
                return ResourceManager.GetString("Tooth83", resourceCulture);
            }
        }
        
        internal static string Tooth84 {
            get {
                return ResourceManager.GetString("Tooth84", resourceCulture);
            }
        }
        
        internal static string Tooth85 {
            get {
                return ResourceManager.GetString("Tooth85", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like all other keys, the Upper* keys return null if the resource file lacks the entry,
        /// so callers that format or concatenate the value should allow for that.
        /// </summary>
        internal static string UpperCanine {
            get {
                return ResourceManager.GetString("UpperCanine", resourceCulture);
            }
        }
        
        internal static string UpperIncisor {
            get {
                return ResourceManager.GetString("UpperIncisor", resourceCulture);
            }
        }
        
        internal static string UpperMolar {
            get {
                return ResourceManager.GetString("UpperMolar", resourceCulture);
            }
        }
        
        internal static string UpperPremolar {
            get {
                // GetString returns the stored text as is; no formatting, trimming or placeholder
                // substitution happens in this class.
                return ResourceManager.GetString("UpperPremolar", resourceCulture);
            }
        }
    }
}

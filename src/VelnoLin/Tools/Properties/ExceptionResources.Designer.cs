namespace VelnoLin.Tools.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.: the exception messages of
    ///   VelnoLin.Tools, read from ExceptionResources.resx beside this file.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ExceptionResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ExceptionResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelnoLin.Tools.Properties.ExceptionResources", typeof(ExceptionResources).Assembly);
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

        public static string CategoryMappingListNotSet {
            get {
                return ResourceManager.GetString("CategoryMappingListNotSet", resourceCulture);
            }
        }

        public static string CommandWithSameKeyAlreadyRegistered {
            get {
                return ResourceManager.GetString("CommandWithSameKeyAlreadyRegistered", resourceCulture);
            }
        }

        public static string DirectoryNotFound {
            get {
                return ResourceManager.GetString("DirectoryNotFound", resourceCulture);
            }
        }

        public static string FenterixMissingFileException_Message {
            get {
                return ResourceManager.GetString("FenterixMissingFileException_Message", resourceCulture);
            }
        }

        public static string FenterixMissingFolderException_Message {
            get {
                return ResourceManager.GetString("FenterixMissingFolderException_Message", resourceCulture);
            }
        }

        public static string FenterixMissingRepositoryException_Message {
            get {
                return ResourceManager.GetString("FenterixMissingRepositoryException_Message", resourceCulture);
            }
        }

        public static string FenterixTranslationNotDefinedForEnumValueException_Template {
            get {
                return ResourceManager.GetString("FenterixTranslationNotDefinedForEnumValueException_Template", resourceCulture);
            }
        }

        public static string GetTypeFailed {
            get {
                return ResourceManager.GetString("GetTypeFailed", resourceCulture);
            }
        }

        public static string InvalidProgressStartEndValues {
            get {
                return ResourceManager.GetString("InvalidProgressStartEndValues", resourceCulture);
            }
        }

        public static string InvalidPublisherStateForEnd {
            get {
                return ResourceManager.GetString("InvalidPublisherStateForEnd", resourceCulture);
            }
        }

        public static string InvalidPublisherStateForStart {
            get {
                return ResourceManager.GetString("InvalidPublisherStateForStart", resourceCulture);
            }
        }

        public static string InvalidPublisherStateForUpdate {
            get {
                return ResourceManager.GetString("InvalidPublisherStateForUpdate", resourceCulture);
            }
        }

        public static string IsEmptyGuid {
            get {
                return ResourceManager.GetString("IsEmptyGuid", resourceCulture);
            }
        }

        public static string IsGreaterThan {
            get {
                return ResourceManager.GetString("IsGreaterThan", resourceCulture);
            }
        }

        public static string IsLessThan {
            get {
                return ResourceManager.GetString("IsLessThan", resourceCulture);
            }
        }

        public static string MethodNotSupportedByImplementation {
            get {
                return ResourceManager.GetString("MethodNotSupportedByImplementation", resourceCulture);
            }
        }

        public static string ModulePathCannotBeNullOrEmpty {
            get {
                return ResourceManager.GetString("ModulePathCannotBeNullOrEmpty", resourceCulture);
            }
        }

        public static string NoMappingForCategory {
            get {
                return ResourceManager.GetString("NoMappingForCategory", resourceCulture);
            }
        }

        public static string NoRegionForCategory {
            get {
                return ResourceManager.GetString("NoRegionForCategory", resourceCulture);
            }
        }

        public static string NotifyPropertyChangedTalkThroughElemtsAreEquals_Template {
            get {
                return ResourceManager.GetString("NotifyPropertyChangedTalkThroughElemtsAreEquals_Template", resourceCulture);
            }
        }

        public static string ParentViewNotRegistered {
            get {
                return ResourceManager.GetString("ParentViewNotRegistered", resourceCulture);
            }
        }

        public static string ReadOnlyCollection {
            get {
                return ResourceManager.GetString("ReadOnlyCollection", resourceCulture);
            }
        }

        public static string SpecifiedFileNotFound {
            get {
                return ResourceManager.GetString("SpecifiedFileNotFound", resourceCulture);
            }
        }

        public static string UnregisterCommandError_AssociatedViewUnknown {
            get {
                return ResourceManager.GetString("UnregisterCommandError_AssociatedViewUnknown", resourceCulture);
            }
        }

        public static string UnregisterCommandError_Unknown {
            get {
                return ResourceManager.GetString("UnregisterCommandError_Unknown", resourceCulture);
            }
        }

        public static string ViewToBeUnregisteredNotChildView {
            get {
                return ResourceManager.GetString("ViewToBeUnregisteredNotChildView", resourceCulture);
            }
        }

        public static string ViewWithIdNotFound {
            get {
                return ResourceManager.GetString("ViewWithIdNotFound", resourceCulture);
            }
        }
    }
}

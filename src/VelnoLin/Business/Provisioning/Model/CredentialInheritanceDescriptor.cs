namespace VelnoLin.Business.Provisioning.Model
{
    /// <summary>
    /// Defines credential inheritance.
    /// </summary>
    public class CredentialInheritanceDescriptor
    {
        /// <summary>
        /// The file folder.
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Flag to create folder if it does not exist.
        /// </summary>
        public bool CreateFolderIfNotExists { get; set; }

        /// <summary>
        /// Inheritance adjustmnet.
        /// </summary>
        public CredentialInheritance InheritanceAdjustment { get; set; }

        /// <summary>
        /// Apply recursively.
        /// </summary>
        public bool Recursive { get; set; } = false;

        /// <summary>
        /// Used for logging. Recursive is not included in the text.
        /// </summary>
        public override string ToString() =>
            $"Folder: '{Folder}'. " +
            $"Create folder flag: '{CreateFolderIfNotExists}'. " +
            $"InheritanceAdjustment: '{InheritanceAdjustment}'.";
    }
}

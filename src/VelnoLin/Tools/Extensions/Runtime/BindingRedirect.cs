namespace VelnoLin.Tools.Extensions.Runtime
{
    using System;

    /// <summary>
    /// A binding redirect for a dependency referenced by an assemble that is to be loaded.
    /// </summary>
    internal class BindingRedirect
    {
        /// <summary>
        /// Every field is set in the constructor and can be replaced later through its setter; the
        /// setters do not repeat the "neutral" mapping, so a later CultureName of "neutral" is kept
        /// as is.
        /// </summary>
        private string assemblyName;

        private Version targetVersion;

        private string publicKeyToken;

        private Version fromVersion;

        private Version toVersion;

        private string cultureName;

        /// <summary>
        /// Initializes a new instance of the <see cref="BindingRedirect"/> class.
        /// </summary>
        /// <param name="assemblyName">The name of the depended assemble.</param>
        /// <param name="publicKeyToken">The public key token for the assembly.</param>
        /// <param name="culture">The culture name (e.g. <c>neutral</c>).</param>
        /// <param name="fromVersion">The inclusive lower bound.</param>
        /// <param name="toVersion">The inclusive upper bound.</param>
        /// <param name="targetVersion">the loaded assembly version.</param>
        internal BindingRedirect(string assemblyName, string publicKeyToken, string culture, Version fromVersion, Version toVersion, Version targetVersion)
        {

            AssemblyName = assemblyName;
            PublicKeyToken = publicKeyToken;
            // Only the exact lowercase "neutral" is mapped to empty, so "Neutral" or any other
            // casing is stored as given; null stays null. Empty is the form
            // AssemblyName.CultureName uses for the invariant culture.
            CultureName = culture == "neutral" ? string.Empty : culture;
            // The constructor does not check that FromVersion is not above ToVersion, nor that any
            // value is non-null, so a reversed or missing bound is stored as given.
            FromVersion = fromVersion;
            ToVersion = toVersion;
            TargetVersion = targetVersion;
            
        }
        
        /// <summary>
        /// Gets or sets the name of the assembly.
        /// </summary>
        internal string AssemblyName { get => assemblyName; set => assemblyName = value; }

        /// <summary>
        /// Gets or sets the version to load.
        /// </summary>
        internal Version TargetVersion { get => targetVersion; set => targetVersion = value; }

        /// <summary>
        /// Gets or sets the public key token.
        /// </summary>
        internal string PublicKeyToken { get => publicKeyToken; set => publicKeyToken = value; }

        /// <summary>
        /// Gets or sets the min version we want to redirect from.
        /// </summary>
        internal Version FromVersion { get => fromVersion; set => fromVersion = value; }

        /// <summary>
        /// Gets or sets the maximum version we want to redirect from.
        /// </summary>
        internal Version ToVersion { get => toVersion; set => toVersion = value; }

        /// <summary>
        /// Gets or sets the culture name.
        /// </summary>
        internal string CultureName { get => cultureName; set => cultureName = value; }
    }
}

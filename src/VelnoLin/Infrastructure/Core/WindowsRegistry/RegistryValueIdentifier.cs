using Microsoft.Win32;
using System;

namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// Represents a complete registry value identifier within a registry hive and view.
    /// This class can be used to date the path of a registry value if exists whitin 
    /// a given machine registry hive.
    /// </summary>
    internal class RegistryValueIdentifier
    {
        #region Properties

        /// <summary>
        /// Gets the identifier of the value's parent.
        /// </summary>
        public RegistryKeyIdentifier ParentKeyIdentifier
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the value's name.
        /// </summary>
        public string ValueName
        {
            get;
            private set;
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Creates a registry value identifier from the specified path
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="path">Registry value path.</param>
        /// <returns>RegistryValueIdentifier instance.</returns>
        public static RegistryValueIdentifier CreateFrom(
            RegistryHive hive, 
            RegistryView view,
            string path)
        {
            RegistryValueIdentifier valueIdentifier;
            string[] valueNameSplit;
            string valueName;
            string keyPath;

            // Unlike keys, a value always needs a name, so an empty path gives null instead of an
            // identifier.
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            path = path.Trim();
            valueNameSplit = path.Split('\\');

            // Split always returns at least one element, so the else branch is never taken.
            if (valueNameSplit.Length != 0)
            {
                // The last segment is the value name: "Software\\App\\Version" gives "Version".
                valueName = valueNameSplit[valueNameSplit.Length - 1].Trim();
            }
            else
            {
                valueName = string.Empty;
            }

            // A trailing backslash leaves an empty name, and null is returned.
            if (string.IsNullOrEmpty(valueName))
            {
                return null;
            }

            keyPath = string.Empty;

            if (valueNameSplit.Length > 1)
            {
                // Uses the trimmed path but not the trimmed segments; the key identifier trims
                // each name itself. "Software\\App\\Version" gives "Software\\App".
                keyPath = path.Substring(0, path.LastIndexOf('\\'));
            }

            valueIdentifier = new RegistryValueIdentifier();
            // With no backslash the key path is empty, so the parent is the hive root itself.
            valueIdentifier.ParentKeyIdentifier = RegistryKeyIdentifier.CreateFrom(
                hive: hive,
                view: view,
                path: keyPath);
            valueIdentifier.ValueName = valueName;

            return valueIdentifier;
        }
        
        /// <summary>
        /// Determines whether the current registry value's identifier instance is valid or not.
        /// </summary>
        /// <returns>True if the current registry value's idendifier instance is valid. False otherwise.</returns>
        public bool IsValidInternal()
        {
            // The parent key may be the hive itself; IsValid accepts a hive, so values stored
            // directly under the root are allowed.
            if (ParentKeyIdentifier == null || !ParentKeyIdentifier.IsValid())
            {
                return false;
            }

            return (!string.IsNullOrWhiteSpace(ValueName));
        }

        #endregion Public methods

    } // RegistryValueIdentifier
}

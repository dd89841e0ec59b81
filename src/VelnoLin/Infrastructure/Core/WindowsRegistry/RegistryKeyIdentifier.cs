using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// Represents a complete registry key identifier within a registry hive and view.
    /// This class can be used to date the path of a registry key if exists within 
    /// a given machine registry hive.
    /// </summary>
    internal partial class RegistryKeyIdentifier
    {
        /// <summary>
        /// An identifier of the hive itself; CreateFrom and CreateParentFrom add the key names.
        /// </summary>
        private RegistryKeyIdentifier(RegistryHive hive, RegistryView view)
        {
            Hive = hive;
            View = view;
            KeyNames = new List<string>();
        }

        #region Properties

        /// <summary>
        /// Registry hive
        /// </summary>
        public RegistryHive Hive
        {
            get;
            private set;
        }

        /// <summary>
        /// Registry view
        /// </summary>
        public RegistryView View
        {
            get;
            private set;
        }

        /// <summary>
        /// Root key represented by the registry hive.
        /// </summary>
        public RegistryKey HiveRootKey
        {
            get;
            private set;
        }

        /// <summary>
        /// Complete key path
        /// </summary>
        public List<string> KeyNames
        {
            get;
            private set;
        }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Creates the registry key identifier from the specified path
        /// </summary>
        /// <param name="hive">Registry hive.</param>
        /// <param name="view">Registry view.</param>
        /// <param name="path">Registry key path.</param>
        /// <returns>Registry key identifier</returns>
        public static RegistryKeyIdentifier CreateFrom(RegistryHive hive, RegistryView view, string path)
        {
            string[] keySplit;
            string keyName;
            int i;

            RegistryKeyIdentifier keyIdentifier;

            // The constructor is not shown; KeyNames is added to below without a null check, so it
            // must leave KeyNames as an empty list.
            keyIdentifier = new RegistryKeyIdentifier(hive, view);
            // RegistryKey.OpenBaseKey opens a handle that this class never disposes; the root key
            // is opened even when the path is empty.
            keyIdentifier.HiveRootKey = RegistryKey.OpenBaseKey(hive, view);

            // A null, empty or whitespace path yields an identifier with no key names, which
            // IsHive reports as the hive itself.
            if (string.IsNullOrWhiteSpace(path))
            {
                return keyIdentifier;
            }

            // Empty segments are kept, not dropped: "Software\\\\Foo" gives three names with an
            // empty middle one, and a trailing backslash gives an empty last name. IsValidInternal
            // then rejects such identifiers.
            keySplit = path.Trim().Split('\\');

            for (i = 0; i < keySplit.Length; i++)
            {
                keyName = keySplit[i];
                // Each segment is trimmed, so " Software \\ Foo " becomes "Software" and "Foo".
                keyIdentifier.KeyNames.Add(keyName.Trim());
            }

            return keyIdentifier;
        }

        /// <summary>
        /// Creates an registry key identifier instance based on the current registry
        /// key's parent.
        /// </summary>
        /// <param name="keyIdentifier">Current registry key identifier.</param>
        /// <returns>Registry key identifier of the current registry key's parent.</returns>
        public static RegistryKeyIdentifier CreateParentFrom(RegistryKeyIdentifier keyIdentifier)
        {
            RegistryKeyIdentifier result;
            int i;

            // Parents are only built for valid identifiers, so a null identifier also gives null
            // here.
            if (!keyIdentifier.IsValid())
            {
                return null;
            }

            // A single key name has the hive as its parent, but null is returned for it rather
            // than a hive identifier.
            if (keyIdentifier.KeyNames.Count <= 1)
            {
                return null;
            }

            result = null;

            // Copies every name except the last: "A\\B\\C" gives a parent of "A\\B". The count
            // check above guarantees at least one pass, so result is never null after the loop.
            for (i = 0; i < keyIdentifier.KeyNames.Count - 1; i++)
            {
                if (i == 0)
                {
                    result = new RegistryKeyIdentifier(keyIdentifier.Hive, keyIdentifier.View);
                    // The parent opens its own root key rather than sharing the child's handle.
                    result.HiveRootKey = RegistryKey.OpenBaseKey(keyIdentifier.Hive, keyIdentifier.View);
                }

                result.KeyNames.Add(keyIdentifier.KeyNames[i]);
            }

            return result;
        }

        /// <summary>
        /// Obtains the head key's name.
        /// </summary>
        /// <returns>Name of the head key or empty string of there is no head key.</returns>
        public string GetHeadKeyName()
        {
            // For an identifier with no key names and a null HiveRootKey, IsHive is false and
            // Last() throws InvalidOperationException.
            if (!IsHive())
            {
                return KeyNames.Last();
            }

            return string.Empty;
        }

        /// <summary>
        /// Determines whether the current registry key identifier represents a registry hive.
        /// </summary>
        /// <returns>True if the current registry key represents a registry hive. False otherwise.</returns>
        public bool IsHive()
        {
            // Both conditions are needed: with no root key, an empty name list does not count as a
            // hive.
            return (HiveRootKey != null && KeyNames.Count == 0);
        }

        /// <summary>
        /// Determines whether the current registry hey instance represents a valid 
        /// registry key.
        /// </summary>
        /// <returns>True if the current registry key instance represents a valid registry
        /// key. False otherwise.</returns>
        public bool IsValidInternal()
        {
            if (HiveRootKey == null)
            {
                return false;
            }

            if (IsHive())
            {
                return true;
            }

            // Any empty or whitespace segment makes the whole identifier invalid.
            return KeyNames.All(name => (!string.IsNullOrWhiteSpace(name)));
        }

        /// <summary>
        /// Gets the key path of the current registry key.
        /// </summary>
        /// <returns>Returns the key path of the current registry key.</returns>
        public string GetKeyPath()
        {
            // A hive has no relative path; the hive itself is carried by Hive and View.
            if (IsHive())
            {
                return string.Empty;
            }

            // Joins the trimmed names, so the result may differ from the text passed to
            // CreateFrom.
            return string.Join("\\", KeyNames);
        }

        #endregion Public methods

    } // RegistryKeyIdentifier
}

using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// Provides CRUD operations for values in the windows registry.
    /// </summary>
    public abstract class RegistryHandler
    {
        /// <summary>
        /// Queries the names of child keys of a key found with the specified identifier parameters.
        /// </summary>
        /// <param name="hive">The hive of the key.</param>
        /// <param name="view">The view of the key.</param>
        /// <param name="parentKeyPath">The path of the parent key to search for. Must start with the hive name parameter.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        /// <returns>The list of names of the child keys of the key to search for if successful. Null if an error occurs or if the key to search for does not exist.</returns>
        public static List<string> QueryChildKeyNames(RegistryHive hive, RegistryView view, string parentKeyPath, out bool keyDoesNotExist, out string errorMessage)
        {
            // Out parameters must be assigned on every path, including the catch. Setting the flag
            // first covers early returns made before OpenKey runs.
            keyDoesNotExist = false;

            // Every exception is caught, so this method never throws. Failures come back only as a
            // null result and the message.
            try
            {
                var parentKeyIdentifier = RegistryKeyIdentifier.CreateFrom(hive, view, parentKeyPath);

                if (!parentKeyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Querying names of child keys of '{0}\\{1}' in registry view '{2}' failed. Unable to create valid parent key identifier.", hive, parentKeyPath, view);
                    return null;
                }

                // We need full data access to retrieve names of child keys
                using (var parentKey = OpenKey(parentKeyIdentifier, RegistryKeyPermissionCheck.ReadSubTree,
                    out keyDoesNotExist, out errorMessage))
                {
                    // OpenKey returns null both for a missing key and for other errors. The flag
                    // tells the two apart, and the message is filled in for both.
                    if (parentKey == null)
                    {
                        errorMessage = string.Format("Querying names of child keys of '{0}\\{1}' in registry view '{2}' failed. {3}", hive, parentKeyPath, view, errorMessage);
                        return null;
                    }

                    // GetSubKeyNames needs the key to be opened with enumerate rights, which
                    // ReadSubTree provides.
                    var childKeyNames = parentKey.GetSubKeyNames();
                    if (childKeyNames.Length > 0)
                        return childKeyNames.ToList();
                }

                // An empty list means the key exists and has no children. Null is kept for errors
                // and missing keys.
                return new List<string>();
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on querying names of child keys of '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, parentKeyPath, view, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Queries the names of values of a key found with the specified parameters.
        /// </summary>
        /// <param name="hive">The hive of the key.</param>
        /// <param name="view">The view of the key.</param>
        /// <param name="keyPath">The path of the key to search for. Must start with the hive name parameter.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">
        /// The error message if an error occurs (including the case that the key to search for does not exist). String.Empty otherwise.
        /// </param>
        /// <returns>
        /// The list of names of values of the key to search for if successful or if the key to search for does not exist.
        /// An empty list if an error occurs.
        /// </returns>
        public static List<string> QueryValueNames(RegistryHive hive, RegistryView view, string keyPath, out bool keyDoesNotExist, out string errorMessage)
        {
            keyDoesNotExist = false;
            // The result starts as an empty list, so every return path, including the error paths,
            // gives a non-null list.
            var result = new List<string>();

            try
            {
                var keyIdentifier = RegistryKeyIdentifier.CreateFrom(hive, view, keyPath);

                if (!keyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Querying value names of key '{0}\\{1}' in registry view '{2}' failed. Unable to create valid key identifier.", hive, keyPath, view);
                    return result;
                }

                // We need full data access to retrieve names of values of a key
                using (var key = OpenKey(keyIdentifier, RegistryKeyPermissionCheck.ReadSubTree, out keyDoesNotExist, out errorMessage))
                {
                    // Unlike QueryChildKeyNames, a missing key is not treated as an error here.
                    // The message is cleared and an empty list is returned with the flag set.
                    if (keyDoesNotExist)
                    {
                        errorMessage = string.Empty;
                        return result;
                    }

                    // The message, not a null key, is used to detect errors. When the key is
                    // missing, this point is not reached.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Querying value names of key '{0}\\{1}' in registry view '{2}' failed. {3}", hive, keyPath, view, errorMessage);
                        return result;
                    }

                    // GetValueNames includes an empty string when the key has a default (unnamed)
                    // value.
                    result = key.GetValueNames().ToList();
                }

                return result;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on querying value names of key '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, keyPath, view, e.Message);
                // A new list is returned instead of result, so nothing partially built leaks out
                // of the catch.
                return new List<string>();
            }
        }

        /// <summary>
        /// Creates a key with the specified identifier parameters.
        /// </summary>
        /// <param name="hive">The hive key where the new key is located.</param>
        /// <param name="view">The registry view of the key.</param>
        /// <param name="keyPath">The path of the key to create. Must start with the hive name parameter.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        public static void CreateKey(RegistryHive hive, RegistryView view, string keyPath, out string errorMessage)
        {
            try
            {
                var keyIdentifier = RegistryKeyIdentifier.CreateFrom(hive, view, keyPath);

                if (!keyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Creating registry key '{0}\\{1}' in registry view '{2}' failed. Unable to create valid key identifier.", hive, keyPath, view);
                    return;
                }

                // We need writable access to create the key
                using (var result = CreateKey(keyIdentifier, RegistryKeyPermissionCheck.ReadWriteSubTree, out errorMessage))
                {
                    // A null key means some segment failed. The inner message names that segment.
                    if (result == null)
                    {
                        errorMessage = string.Format("Creating registry key '{0}\\{1}' in registry view '{2}' failed. {3}",
                            hive, keyPath, view, errorMessage);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on creating registry key '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, keyPath, view, e.Message);
            }
        }

        /// <summary>
        /// Deletes the key with the specified identifier parameters.
        /// </summary>
        /// <param name="hive">The hive key where the key is located that is to delete.</param>
        /// <param name="view">The registry view of the key.</param>
        /// <param name="keyPath">The path of the key to delete. Must start with the hive name parameter.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        public static void DeleteKey(RegistryHive hive, RegistryView view, string keyPath, out bool keyDoesNotExist, out string errorMessage)
        {
            keyDoesNotExist = false;

            try
            {
                var keyIdentifier = RegistryKeyIdentifier.CreateFrom(hive, view, keyPath);

                if (!keyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Deleting registry key '{0}\\{1}' in registry view '{2}' failed. Unable to create valid key identifier.", hive, keyPath, view);
                    return;
                }

                // A hive has no parent key to delete it from, so hive paths are rejected before a
                // parent identifier is built.
                if (keyIdentifier.IsHive())
                {
                    errorMessage = string.Format("Deleting registry key '{0}\\{1}' in registry view '{2}' failed. Deleting hive is not allowed.", hive, keyPath, view);
                    return;
                }

                // Deletion goes through the parent key, because a key is removed by its name from
                // its parent.
                var parentKeyIdentifier = RegistryKeyIdentifier.CreateParentFrom(keyIdentifier);

                if (!parentKeyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Deleting registry key '{0}\\{1}' in registry view '{2}' failed. Unable to create valid parent key identifier.", hive, keyPath, view);
                    return;
                }

                // We need writable access to delete the key
                using (var parentKey = OpenKey(parentKeyIdentifier, RegistryKeyPermissionCheck.ReadWriteSubTree, out keyDoesNotExist, out errorMessage))
                {
                    // When the parent key is missing, keyDoesNotExist is true and errorMessage is
                    // set, so the caller sees both.
                    if (parentKey == null)
                    {
                        errorMessage = string.Format("Deleting registry key '{0}\\{1}' in registry view '{2}' failed. {3}",
                            hive, keyPath, view, errorMessage);
                        return;
                    }

                    var keyNameToDelete = keyIdentifier.GetHeadKeyName();

                    // The child names are listed before deleting, so that a missing key ends up in
                    // the keyDoesNotExist flag instead of an exception from DeleteSubKeyTree. This
                    // call overwrites keyDoesNotExist and errorMessage from the OpenKey call
                    // above.
                    var childKeyNames = QueryChildKeyNames(hive, view, parentKeyPath: parentKeyIdentifier.GetKeyPath(),
                        out keyDoesNotExist, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Deleting registry key '{0}\\{1}' in registry view '{2}' failed. {3}",
                            hive, keyPath, view, errorMessage);
                        return;
                    }

                    // Registry key names are case-insensitive, so the names are compared with
                    // OrdinalIgnoreCase. With "foo" requested and "Foo" present, the key counts as
                    // found.
                    var childKeyFound = false;
                    foreach (var childKeyName in childKeyNames)
                        if (string.Equals(childKeyName, keyNameToDelete, StringComparison.OrdinalIgnoreCase))
                        {
                            childKeyFound = true;
                            break;
                        }

                    // DeleteSubKeyTree is called with throwOnMissingSubKey set to true. The scan
                    // above keeps that from happening in the normal flow. Any exception still
                    // reaches the catch and becomes the message.
                    if (childKeyFound)
                        // Recursively delete all child keys
                        parentKey.DeleteSubKeyTree(keyNameToDelete, true);
                    else
                        keyDoesNotExist = true;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on deleting registry key '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, keyPath, view, e.Message);
            }
        }

        /// <summary>
        /// Tries to find a key with the specified path.
        /// </summary>
        /// <param name="hive">The hive key where the key is located.</param>
        /// <param name="view">The registry view of the key.</param>
        /// <param name="keyPath">The path of the key to find. Must start with the hive name parameter.</param>
        /// <param name="errorMessage">The error message if an error occurs, if undetermined. String.Empty otherwise.</param>
        /// <returns>True if the key exists, false if the key does not exist, null if undetermined.</returns>
        public static bool? TryFindKey(RegistryHive hive, RegistryView view, string keyPath, out string errorMessage)
        {
            // The flag is only needed as an out argument for OpenKey. TryFindKey reports a missing
            // key through its tri-state result instead.
            var keyDoesNotExist = false;
            try
            {
                var keyIdentifier = RegistryKeyIdentifier.CreateFrom(hive, view, keyPath);

                if (!keyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Unable to create valid key identifier for registry key '{0}\\{1}' in registry view '{2}'.", hive, keyPath, view);
                    return null;
                }

                var parentKeyIdentifier = RegistryKeyIdentifier.CreateParentFrom(keyIdentifier);

                if (!parentKeyIdentifier.IsValid())
                {
                    errorMessage = string.Format("Unable to create valid parent key identifier for registry key '{0}\\{1}' in registry view '{2}'.", hive, keyPath, view);
                    return null;
                }

                // Full read permission is required for the parent key to find and open the key sought
                using (var parentKey = OpenKey(parentKeyIdentifier, RegistryKeyPermissionCheck.ReadSubTree,
                    out keyDoesNotExist, out errorMessage))
                {
                    // A missing parent key also makes OpenKey return null. In that case the key
                    // cannot exist either, so the result is false with no message.
                    if (parentKey == null)
                    {
                        if (keyDoesNotExist)
                        {
                            errorMessage = string.Empty;
                            return false;
                        }

                        errorMessage = string.Format("Opening registry key '{0}\\{1}' in registry view '{2}' failed. {3}",
                            hive, keyPath, view, errorMessage);
                        return null;
                    }

                    // Only the last segment is looked up under the parent. For "Software\Foo\Bar",
                    // the parent is "Software\Foo" and "Bar" is opened read-only.
                    var keyNameToFind = keyIdentifier.KeyNames.Last();

                    var subKey = parentKey.OpenSubKey(keyNameToFind, writable: false);
                    // True means the subkey could be opened read-only, false means OpenSubKey
                    // returned null.
                    return subKey != null;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on searching registry key '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, keyPath, view, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Deletes a registry value specified with the given value path.
        /// </summary>
        /// <param name="hive">The hive of the registry value to delete.</param>
        /// <param name="view">The view of the registry value to delete.</param>
        /// <param name="valuePath">
        /// The path of the key containing the value to delete, including the name of the value to delete itself.
        /// Must start with the hive name.
        /// </param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="valueDoesNotExist">Indicates if the value to delete does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs or something else is wrong. String.Empty otherwise.</param>
        public static void DeleteValue(RegistryHive hive, RegistryView view, string valuePath,
            out bool keyDoesNotExist, out bool valueDoesNotExist, out string errorMessage)
        {
            keyDoesNotExist = false;
            valueDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePath);

                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format("Deleting registry value '{0}\\{1}' in registry view '{2}' failed. Unable to create valid value identifier.", 
                        hive, valuePath, view);
                    return;
                }

                // The value lives in this key, which is the value path without its last segment.
                var keyToGetValueFromIdentifier = valueIdentifier.ParentKeyIdentifier;

                if (!keyToGetValueFromIdentifier.IsValid())
                {
                    errorMessage = string.Format("Deleting registry value '{0}\\{1}' in registry view '{2}' failed. Unable to create valid parent key identifier.",
                        hive, valuePath, view);
                    return;
                }

                // We need writable access to delete the value
                using (var parentKey = OpenKey(keyToGetValueFromIdentifier, RegistryKeyPermissionCheck.ReadWriteSubTree,
                    out keyDoesNotExist, out errorMessage))
                {
                    if (parentKey == null)
                    {
                        errorMessage = string.Format("Deleting registry value '{0}\\{1}' in registry view '{2}' failed. {3}", 
                            hive, valuePath, view, errorMessage);
                        return;
                    }

                    // Listing the value names first turns a missing value into the
                    // valueDoesNotExist flag instead of an exception. The key is already open, so
                    // QueryValueNames reopens an existing key and returns a clean message.
                    var valueNames = QueryValueNames(hive, view, keyPath: keyToGetValueFromIdentifier.GetKeyPath(),
                        out keyDoesNotExist, out errorMessage);

                    // A message at this point comes from QueryValueNames failing to list names on
                    // the second open.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Deleting registry value '{0}\\{1}' in registry view '{2}' failed. {3}",
                             hive, valuePath, view, errorMessage);
                        return;
                    }

                    var valueFound = false;
                    // Value names are case-insensitive in the registry, so the match ignores case.
                    foreach (var valueName in valueNames)
                        if (string.Equals(valueName, valueIdentifier.ValueName, StringComparison.OrdinalIgnoreCase))
                        {
                            valueFound = true;
                            break;
                        }

                    if (valueFound)
                        parentKey.DeleteValue(valueIdentifier.ValueName, throwOnMissingValue: true);
                    else
                        valueDoesNotExist = true;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on deleting registry value '{1}\\{2}' in registry view '{3}'. {4}",
                    e.GetType().FullName, hive, valuePath, view, e.Message);
            }
        }

        /// <summary>
        /// Reads a registry value specified with the given value path.
        /// </summary>
        /// <param name="hive">The hive of the registry value to read.</param>
        /// <param name="view">The view of the registry value to read.</param>
        /// <param name="valuePathAndName">
        /// The path of the key containing the value to read, including the name of the value to read itself.
        /// Must start with the hive name.
        /// </param>
        /// <param name="parentKeyDoesNotExist">Indicates if the parent key of the value to read does not exist.</param>
        /// <param name="valueDoesNotExist">Indicates if the value to read does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs or something else is wrong. String.Empty otherwise.</param>
        /// <returns>The string value if it does exist, null if it does not exist or if an error occurs.</returns>
        public static string ReadStringValue(RegistryHive hive, RegistryView view, string valuePathAndName,
            out bool parentKeyDoesNotExist, out bool valueDoesNotExist, out string errorMessage)
        {
            parentKeyDoesNotExist = false;
            valueDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePathAndName);

                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. Unable to create valid value identifier.",
                        hive, valuePathAndName, view);
                    return null;
                }

                // Read permission is sufficient to read the registry value
                using (var parentKey = OpenKey(valueIdentifier.ParentKeyIdentifier, RegistryKeyPermissionCheck.ReadSubTree,
                    out parentKeyDoesNotExist, out errorMessage))
                {
                    // The message is checked before the flag. A missing parent key leaves a
                    // message from OpenKey, so it returns here with both the flag and the wrapped
                    // message set.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}",
                            hive, valuePathAndName, view, errorMessage);
                        return null;
                    }

                    if (parentKeyDoesNotExist)
                        return null;

                    // Read the value from the parent key
                    var value = ReadStringValue(valueIdentifier, parentKey, out valueDoesNotExist, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}", 
                            hive, valuePathAndName, view, errorMessage);
                        return null;
                    }

                    // A missing value gives null with no message. The caller tells it apart from
                    // an error only by the flag and the empty message.
                    return valueDoesNotExist ? null : value;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on reading registry value '{1}\\{2}' from registry view '{3}'. {4}",
                    e.GetType().FullName, hive, valuePathAndName, view, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads a registry value specified with the given value path.
        /// </summary>
        /// <typeparam name="T">The type of the value to read.</typeparam>
        /// <param name="hive">The hive of the registry value to read.</param>
        /// <param name="view">The view of the registry value to read.</param>
        /// <param name="valuePathAndName">
        /// The path of the key containing the value to read, including the name of the value to read itself.
        /// Must start with the hive name.
        /// </param>
        /// <param name="parentKeyDoesNotExist">Indicates if the parent key of the value to read does not exist.</param>
        /// <param name="valueDoesNotExist">Indicates if the value to read does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs or something else is wrong. String.Empty otherwise.</param>
        /// <returns>The value if the value does exist, default(T) if it does not exist or if an error occurs.</returns>
        public static T ReadValue<T>(RegistryHive hive, RegistryView view, string valuePathAndName, 
            out bool parentKeyDoesNotExist, out bool valueDoesNotExist, out string errorMessage)
        {
            parentKeyDoesNotExist = false;
            valueDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePathAndName);

                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format(
                        "Reading registry value '{0}\\{1}' from registry view '{2}' failed. Unable to create valid value identifier.",
                        hive, valuePathAndName, view);
                    return default(T);
                }

                // Read permission is sufficient to read the registry value
                using (var parentKey = OpenKey(valueIdentifier.ParentKeyIdentifier,
                    RegistryKeyPermissionCheck.ReadSubTree,
                    out parentKeyDoesNotExist, out errorMessage))
                {
                    // Same order as in ReadStringValue. An error or a missing parent returns
                    // default(T) before any value is read.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format(
                            "Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}",
                            hive, valuePathAndName, view, errorMessage);
                        return default(T);
                    }

                    if (parentKeyDoesNotExist)
                        return default(T);

                    // Read the value from the parent key
                    var value = ReadValue<T>(valueIdentifier, parentKey, out valueDoesNotExist, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}",
                            hive, valuePathAndName, view, errorMessage);
                        return default(T);
                    }

                    // For value types, default(T) is a real value, such as 0 for int. Callers must
                    // check the flags and the message to know whether a value was read.
                    return valueDoesNotExist ? default(T) : value;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on reading registry value '{1}\\{2}' from registry view '{3}'. {4}",
                    e.GetType().FullName, hive, valuePathAndName, view, e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Reads a registry value specified with the given value path.
        /// </summary>
        /// <param name="hive">The hive of the registry value to read.</param>
        /// <param name="view">The view of the registry value to read.</param>
        /// <param name="valuePathAndName">
        /// The path of the key containing the value to read, including the name of the value to read itself.
        /// Must start with the hive name.
        /// </param>
        /// <param name="parentKeyDoesNotExist">Indicates if the parent key of the value to read does not exist.</param>
        /// <param name="valueDoesNotExist">Indicates if the value to read does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs or something else is wrong. String.Empty otherwise.</param>
        /// <returns>The int value if it does exist, null if it does not exist or if an error occurs.</returns>
        public static int? ReadIntValue(RegistryHive hive, RegistryView view, string valuePathAndName,
            out bool parentKeyDoesNotExist, out bool valueDoesNotExist, out string errorMessage)
        {
            parentKeyDoesNotExist = false;
            valueDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePathAndName);

                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. Unable to create valid value identifier.",
                        hive, valuePathAndName, view);
                    return null;
                }

                // Read permission is sufficient to read the registry value
                using (var parentKey = OpenKey(valueIdentifier.ParentKeyIdentifier, RegistryKeyPermissionCheck.ReadSubTree,
                    out parentKeyDoesNotExist, out errorMessage))
                {
                    // Same order as in ReadStringValue. A missing parent key returns here with a
                    // message and the flag set.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}",
                            hive, valuePathAndName, view, errorMessage);
                        return null;
                    }

                    if (parentKeyDoesNotExist)
                        return null;

                    // Read the value from the parent key
                    var value = ReadIntValue(valueIdentifier, parentKey, out valueDoesNotExist, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("Reading registry value '{0}\\{1}' from registry view '{2}' failed. {3}",
                            hive, valuePathAndName, view, errorMessage);
                        return null;
                    }

                    // Null without a message means the value is missing. Null with a message means
                    // an error or a wrong type.
                    return valueDoesNotExist ? null : value;
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on reading registry value '{1}\\{2}' from registry view '{3}'. {4}",
                    e.GetType().FullName, hive, valuePathAndName, view, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Writes a string as a registry value in the specified key. The parent key must exist; a missing one is reported through keyDoesNotExist.
        /// </summary>
        /// <param name="hive">The hive that the parent key of the registry value to write is located in.</param>
        /// <param name="view">The registry view of the parent key.</param>
        /// <param name="valuePathAndName">The path of the parent key of the registry value to write and the name of the value to write.</param>
        /// <param name="value">The value to write. Writes an empty string as a value if value is null.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        public static void WriteStringValue(RegistryHive hive, RegistryView view, string valuePathAndName, 
            string value, out bool keyDoesNotExist, out string errorMessage)
        {
            keyDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePathAndName);
                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. Unable to create valid value identifier.", 
                        value, hive, valuePathAndName, view);
                    return;
                }

                // We need writable access to create sub keys and write values
                using (var parentKey = OpenKey(valueIdentifier.ParentKeyIdentifier, RegistryKeyPermissionCheck.ReadWriteSubTree, 
                    out keyDoesNotExist, out errorMessage))
                {
                    if (parentKey == null)
                    {
                        errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. {4}", 
                            value, hive, valuePathAndName, view, errorMessage);
                        return;
                    }

                    // The inner method returns false and sets its own message on failure. That
                    // message is wrapped below together with the value that was attempted.
                    if (WriteValue(valueIdentifier, parentKey, value, out errorMessage))
                        return;

                    // The value text is part of the message, so anything written here also shows
                    // up in error messages.
                    errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. {4}", 
                        value, hive, valuePathAndName, view, errorMessage);
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on writing '{1}' as registry value '{2}\\{3}' in registry view '{4}'. {5}",
                    e.GetType().FullName, value, hive, valuePathAndName, view, e.Message);
            }
        }

        /// <summary>
        /// Writes a value as a registry value in the specified key. The parent key must exist; a missing one is reported through keyDoesNotExist.
        /// </summary>
        /// <typeparam name="T">The type of the value to write.</typeparam>
        /// <param name="hive">The hive that the parent key of the registry value to write is located in.</param>
        /// <param name="view">The registry view of the parent key.</param>
        /// <param name="valuePathAndName">The path of the parent key of the registry value to write and the name of the value to write.</param>
        /// <param name="value">The value to write. Writes an empty string as a value if value is null.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        public static void WriteValue<T>(RegistryHive hive, RegistryView view, string valuePathAndName, 
            T value, out bool keyDoesNotExist, out string errorMessage)
        {
            keyDoesNotExist = false;

            try
            {
                var valueIdentifier = RegistryValueIdentifier.CreateFrom(hive, view, valuePathAndName);
                if (!valueIdentifier.IsValid())
                {
                    errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. Unable to create valid value identifier.",
                        value, hive, valuePathAndName, view);
                    return;
                }

                // We need writable access to create sub keys and write values
                using (var parentKey = OpenKey(valueIdentifier.ParentKeyIdentifier, RegistryKeyPermissionCheck.ReadWriteSubTree,
                    out keyDoesNotExist, out errorMessage))
                {
                    if (parentKey == null)
                    {
                        errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. {4}",
                            value, hive, valuePathAndName, view, errorMessage);
                        return;
                    }

                    // T is passed as object to SetValue, which chooses the registry kind from the
                    // runtime type. int becomes DWORD, string becomes String, string[] becomes
                    // MultiString, byte[] becomes Binary, and other types are stored as their
                    // ToString text.
                    if (WriteValue(valueIdentifier, parentKey, value, out errorMessage))
                        return;

                    errorMessage = string.Format("Writing '{0}' as registry value '{1}\\{2}' in registry view '{3}' failed. {4}",
                        value, hive, valuePathAndName, view, errorMessage);
                }
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on writing '{1}' as registry value '{2}\\{3}' in registry view '{4}'. {5}",
                    e.GetType().FullName, value, hive, valuePathAndName, view, e.Message);
            }
        }

        /// <summary>
        /// Opens the specified key. Only the last key of the path is opened writable if read/write access is requested.
        /// </summary>
        /// <param name="identifier">The registry key identifier to open.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="permissionCheck">The permission check of the opened registry key.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        /// <returns>The opened key if it could be opened, null otherwise.</returns>
        private static RegistryKey OpenKey(RegistryKeyIdentifier identifier, 
            RegistryKeyPermissionCheck permissionCheck, out bool keyDoesNotExist, out string errorMessage)
        {
            RegistryKey result = null;
            keyDoesNotExist = false;
            errorMessage = string.Empty;

            try
            {
                // The key is opened one path segment at a time, starting from the hive root, and
                // each opened child replaces the previous key. Only the key from the last step is
                // returned to the caller, and the caller disposes it through its using block.
                var key = identifier.HiveRootKey;
                // Last() throws InvalidOperationException when KeyNames is empty. The catch below
                // turns that into a null result and a message.
                var lastKeyName = identifier.KeyNames.Last();

                var keyName = string.Empty;
                var writable = false;
                foreach (var nextKeyName in identifier.KeyNames)
                {
                    keyName = nextKeyName;

                    // With ReadWriteSubTree, a segment is opened writable only when its name
                    // equals the last segment name (ordinal, case-sensitive). Every other segment
                    // is opened read-only. For "Software\Foo\Bar", "Software" and "Foo" are opened
                    // read-only and "Bar" writable. Any earlier segment that is also named "Bar"
                    // would be opened writable as well.
                    if (permissionCheck == RegistryKeyPermissionCheck.ReadWriteSubTree)
                        writable = string.Equals(nextKeyName, lastKeyName);
                    else
                        writable = false;

                    // The failing segment sets keyDoesNotExist. It is true only when that segment
                    // is absent, and stays false for errors such as denied access. Callers read
                    // the flag to tell a missing key apart from an error.
                    key = OpenSubKey(key, nextKeyName, writable, out keyDoesNotExist, out errorMessage);

                    if (key == null)
                    {
                        // The inner message already names the subkey and its parent. This adds the
                        // permission mode that was requested.
                        errorMessage = string.Format("Opening registry key '{0}' failed. Permission check: '{1}'. {2}",
                            keyName, permissionCheck, errorMessage);
                        return null;
                    }
                }

                result = key;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on opening registry key. Permission check: '{1}'. {2}",
                    e.GetType().FullName, permissionCheck, e.Message);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Creates the specified key.
        /// </summary>
        /// <param name="identifier">The registry key identifier to create.</param>
        /// <param name="permissionCheck">The permission check of the created registry key.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        /// <returns>The created key if it could be created, null otherwise.</returns>
        private static RegistryKey CreateKey(RegistryKeyIdentifier identifier, 
            RegistryKeyPermissionCheck permissionCheck, out string errorMessage)
        {
            RegistryKey result = null;
            errorMessage = string.Empty;

            try
            {
                var key = identifier.HiveRootKey;

                var keyName = string.Empty;
                // Every segment is created or opened with the same permission check. A path
                // therefore needs write access on each level, not only on the last one.
                foreach (var nextKeyName in identifier.KeyNames)
                {
                    keyName = nextKeyName;

                    // As in OpenKey, only the key from the last step is returned.
                    key = CreateSubKey(key, nextKeyName, permissionCheck, out errorMessage);

                    if (key == null)
                    {
                        errorMessage = string.Format("Creating registry key '{0}' failed. Permission check: '{1}'. {2}",
                            keyName, permissionCheck, errorMessage);
                        return null;
                    }
                }

                result = key;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on creating registry key. Permission check: '{1}'. {2}",
                    e.GetType().FullName, permissionCheck, e.Message);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Opens the child key with the specified name of the parent registry key.
        /// </summary>
        /// <param name="parent">The parent of the child key to open.</param>
        /// <param name="keyName">The name of the subkey to open.</param>
        /// <param name="writable">If false requests read access, otherwise read/write access.</param>
        /// <param name="keyDoesNotExist">Indicates if the key to search for does not exist.</param>
        /// <param name="errorMessage">The error message if the subkey could not be exposed. String.Empty otherwise.</param>
        /// <returns>The subkey found (in writable mode if requested) or null if not found or if an error occurs.</returns>
        private static RegistryKey OpenSubKey(RegistryKey parent, string keyName, bool writable, 
            out bool keyDoesNotExist, out string errorMessage)
        {
            RegistryKey result = null;
            keyDoesNotExist = false;
            errorMessage = string.Empty;

            try
            {
                // RegistryKey.OpenSubKey returns null for a missing subkey and throws for other
                // problems, such as denied access. Only the null case is reported as "does not
                // exist".
                var subKey = parent.OpenSubKey(keyName, writable);

                if (subKey == null)
                {
                    keyDoesNotExist = true;
                    // A missing key is reported both through the flag and through a non-empty
                    // message. Public callers that check the message first therefore treat a
                    // missing parent key as an error.
                    errorMessage = string.Format("Unable to open registry subkey '{0}' of key '{1}'. Permission check: '{2}'. Subkey does not exist.", 
                        keyName, parent, writable);
                    return null;
                }

                result = subKey;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on opening registry subkey '{1}' of key '{2}'. Permission check: '{3}'. {4}",
                    e.GetType().FullName, keyName, parent, writable, e.Message);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Creates the child key with the specified name of the parent registry key.
        /// </summary>
        /// <param name="parent">The parent of the child key to create.</param>
        /// <param name="keyName">The name of the subkey to create.</param>
        /// <param name="permissionCheck">The permission check of the created registry key.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        /// <returns>The subkey created or null if it could not be created.</returns>
        private static RegistryKey CreateSubKey(RegistryKey parent, string keyName, 
            RegistryKeyPermissionCheck permissionCheck, out string errorMessage)
        {
            RegistryKey result = null;
            errorMessage = string.Empty;

            try
            {
                // RegistryKey.CreateSubKey opens the subkey if it already exists, so creating an
                // existing path succeeds and changes nothing.
                var subKey = parent.CreateSubKey(keyName, permissionCheck);

                if (subKey == null)
                {
                    errorMessage = string.Format("Unable to create registry subkey '{0}' of key '{1}'. Permission check: '{2}'.", 
                        keyName, parent, permissionCheck);
                    return null;
                }

                result = subKey;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("{0} on creating registry subkey '{1}' of key '{2}'. Permission check: '{3}'. {4}",
                    e.GetType().FullName, keyName, parent, permissionCheck, e.Message);
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Reads an int (DWORD) value specified with the given identifier from the given registry parent key.
        /// </summary>
        /// <param name="identifier">The identifier of the value to read.</param>
        /// <param name="parent">The registry parent key that is supposed to contain the value.</param>
        /// <param name="valueDoesNotExist">Indicates if the value does not exist in the registry.</param>
        /// <param name="errorMessage">The error message if an error occurs or the value is not an int. String.Empty otherwise. </param>
        /// <returns>The int value if it could be read, null otherwise.</returns>
        private static int? ReadIntValue(RegistryValueIdentifier identifier, RegistryKey parent, 
            out bool valueDoesNotExist, out string errorMessage)
        {
            errorMessage = string.Empty;
            valueDoesNotExist = false;

            try
            {
                // RegistryKey.GetValue returns null when the value is absent, and that is the only
                // case counted as "does not exist". REG_EXPAND_SZ values come back with
                // environment variables already expanded.
                var value = parent.GetValue(identifier.ValueName);

                if (value == null)
                {
                    valueDoesNotExist = true;
                    return null;
                }

                // Only a DWORD comes back boxed as int. A QWORD comes back as long and is rejected
                // here rather than narrowed.
                if (!(value is int))
                {
                    errorMessage = string.Format("The registry value '{0}' is not an int. Actual type: '{1}'. Actual value: '{2}'.",
                        identifier.ValueName, value.GetType().FullName, value);
                    return null;
                }

                // The check above guarantees a boxed int, so this conversion never gives null.
                return value as int?;
            }
            catch (Exception e)
            {
                // The type mismatch above is reported with a plain message. Exceptions, such as a
                // closed key or denied access, go through ToLogMessage.
                errorMessage = e.ToLogMessage("Error on reading value '{0}' of parent key '{1}.'", identifier.ValueName, parent);
                return null;
            }
        }

        /// <summary>
        /// Reads a string value specified with the given identifier from the given registry parent key.
        /// </summary>
        /// <param name="identifier">The identifier of the value to read.</param>
        /// <param name="parent">The registry parent key that is supposed to contain the value.</param>
        /// <param name="valueDoesNotExist">Indicates if the value does not exist in the registry.</param>
        /// <param name="errorMessage">The error message if an error occurs or the value is not a string. String.Empty otherwise. </param>
        /// <returns>The string if it could be read, null if it does not exist or if an error occurs.</returns>
        private static string ReadStringValue(RegistryValueIdentifier identifier, RegistryKey parent, 
            out bool valueDoesNotExist, out string errorMessage)
        {
            errorMessage = string.Empty;
            valueDoesNotExist = false;

            try
            {
                var value = parent.GetValue(identifier.ValueName);

                if (value == null)
                {
                    valueDoesNotExist = true;
                    return null;
                }

                // REG_SZ and REG_EXPAND_SZ come back as string. MultiString comes back as string[]
                // and binary as byte[], so both are rejected here.
                if (!(value is string))
                {
                    errorMessage = string.Format("The registry value '{0}' is not a string. Actual type: '{1}'. Actual value: '{2}'.", 
                        identifier.ValueName, value.GetType().FullName, value);
                    return null;
                }

                return value as string;
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on reading value '{0}' of parent key '{1}.'", identifier.ValueName, parent);
                return null;
            }
        }

        /// <summary>
        /// Reads a value specified with the given identifier from the given registry parent key.
        /// </summary>
        /// <typeparam name="T">The type of the value to read.</typeparam>
        /// <param name="identifier">The identifier of the value to read.</param>
        /// <param name="parent">The registry parent key that is supposed to contain the value.</param>
        /// <param name="valueDoesNotExist">Indicates if the value does not exist in the registry.</param>
        /// <param name="errorMessage">The error message if an error occurs or the value is not of the requested type. String.Empty otherwise. </param>
        /// <returns>The value if it could be read, default(T) if it does not exist or if an error occurs.</returns>
        private static T ReadValue<T>(RegistryValueIdentifier identifier, RegistryKey parent, 
            out bool valueDoesNotExist, out string errorMessage)
        {
            errorMessage = string.Empty;
            valueDoesNotExist = false;

            try
            {
                var value = parent.GetValue(identifier.ValueName);

                if (value == null)
                {
                    valueDoesNotExist = true;
                    return default(T);
                }

                T result;
                // Only the exact boxed type, or a type it converts to by reference, matches. No
                // numeric conversion happens: a DWORD read with T = long fails, and a value read
                // with T = object always matches.
                if (value is T)
                    result = (T)value;
                else
                {
                    // Only the short type name of T goes into the message, while the actual type
                    // is given with its full name.
                    errorMessage = string.Format("The registry value '{0}' is not a {1}. Actual type: '{2}'. Actual value: '{3}'.",
                        identifier.ValueName, typeof(T).Name, value.GetType().FullName, value);
                    return default(T);
                }

                return result;
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on reading value '{0}' of parent key '{1}.'", identifier.ValueName, parent);
                return default(T);
            }
        }

        /// <summary>
        /// Writes a specified value in a specified key of the registry as a value of a given value name.
        /// </summary>
        /// <typeparam name="T">The type of the value to write.</typeparam>
        /// <param name="identifier">The identifier of the value to write.</param>
        /// <param name="parent">The registry key that is to contain the value.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="errorMessage">The error message if an error occurs. String.Empty otherwise.</param>
        /// <returns>True if the value was written successfully, false if an error occurs.</returns>
        private static bool WriteValue<T>(RegistryValueIdentifier identifier, RegistryKey parent, T value, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                // Writing to a name that already exists replaces both its data and its registry
                // kind.
                parent.SetValue(identifier.ValueName, value);
            }
            catch (Exception e)
            {
                // Returning false with a message, rather than rethrowing, keeps the public callers
                // free of exceptions.
                errorMessage = string.Format("{0} on writing '{1}' as value '{2}' of key '{3}'. {4}", e.GetType().FullName, value, identifier.ValueName, parent, e.Message);
                return false;
            }

            return true;
        }
    }
}

using Microsoft.Win32;

namespace VelnoLin.Tools
{
    public static class RegistryTools
    {
        /// <summary>
        /// A missing value, mismatched type or read failure yields defaultValue; DWORD values unbox
        /// only as int, so T must match exactly.
        /// </summary>
        public static T ReadValueSafe<T>(string keyName, string valueName, T defaultValue)
        {
            try
            {
                return (T)(Registry.GetValue(keyName, valueName, null) ?? defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        public static T ReadValueSafe<T>(string keyName, string valueName)
        {
            try
            {
                return (T)Registry.GetValue(keyName, valueName, null);
            }
            catch
            {
                return default(T);
            }
        }
    }
}

using System.Management;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>Parent class for getting info from a local WMI info object.</summary>
    public abstract class WmiInfoProvider
    {
        /// <summary>Tries to get a value from a local WMI source.</summary>
        /// <param name="wmiClass">The WMI class.</param>
        /// <param name="wmiProperty">The WMI property.</param>
        /// <returns>The value of the property as a string, or null if it could not be read.</returns>
        public static string TryGetWmiValue(string wmiClass, string wmiProperty)
        {
            string value;

            // This runs outside the try, so a bad class name throws to the caller instead of
            // returning null.
            ManagementObjectCollection managementObjectCollection = new ManagementClass(wmiClass).GetInstances();

            try
            {
                foreach (var managementObject in managementObjectCollection)
                {
                    try
                    {
                        var wmiValue = managementObject[wmiProperty];
                        if (wmiValue != null)
                        {
                            value = wmiValue.ToString();
                        }
                        else
                        {
                            value = null;
                        }

                        // Only the first instance whose property can be read is used; a null
                        // property value ends the search with null.
                        return value;
                    }
                    catch { }
                }

                value = null;
            }
            finally
            {
                // Disposing in finally releases the collection on the early return inside the loop
                // as well.
                managementObjectCollection?.Dispose();
            }
            
            return value;
        }
    }
}

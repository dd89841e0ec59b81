using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement
{
    /// <summary>
    /// Handles conversions between the raw GUID and the equivalent packed string as it appears in the Windows Registry (condensed). 
    /// </summary>
    public abstract class MsiRegistryKeyConverter
    {
        /// <summary>
        /// Converts a GUID into a pseudo condensed string.
        /// </summary>
        /// <param name="guid">The GUID to convert.</param>
        /// <param name="errorMessage">The error message if conversion failed. Will be empty otherwise.</param>
        /// <returns>The condensed string version of the GUID. Otherwise null if conversion failed.</returns>
        public static string ConvertFromGuid(Guid guid, out string errorMessage)
        {
            // Packs the GUID as the registry stores it: groups 1-3 are reversed character by
            // character, and groups 4-5 have each pair of characters swapped. For example,
            // "12345678-abcd-ef01-2345-6789abcdef01" becomes "87654321DCBA10FE32547698BADCFE10",
            // 32 uppercase hex characters with no hyphens.
            string condensedGuid;

            errorMessage = string.Empty;

            try
            {
                // Guid.ToString() gives the "D" format, lowercase hex in groups of 8-4-4-4-12
                // separated by hyphens. The indexing below relies on exactly that layout.
                var invalidOrder = guid.ToString().Split('-');

                var validOrder = new StringBuilder();

                // First 3 groups of characters in a GUID need to be reversed
                validOrder
                    .Append(new string(invalidOrder[0].Reverse().ToArray())) // 1.
                    .Append(new string(invalidOrder[1].Reverse().ToArray())) // 2.
                    .Append(new string(invalidOrder[2].Reverse().ToArray())); // 3.

                // 4th group of characters needs each pair of characters swapped
                validOrder
                    .Append(invalidOrder[3][1])
                    .Append(invalidOrder[3][0])
                    .Append(invalidOrder[3][3])
                    .Append(invalidOrder[3][2]);

                // 5th group needs each pair of characters swapped
                validOrder
                    .Append(invalidOrder[4][1])
                    .Append(invalidOrder[4][0])
                    .Append(invalidOrder[4][3])
                    .Append(invalidOrder[4][2])
                    .Append(invalidOrder[4][5])
                    .Append(invalidOrder[4][4])
                    .Append(invalidOrder[4][7])
                    .Append(invalidOrder[4][6])
                    .Append(invalidOrder[4][9])
                    .Append(invalidOrder[4][8])
                    .Append(invalidOrder[4][11])
                    .Append(invalidOrder[4][10]);

                // Condense to uppercase string
                condensedGuid = validOrder.ToString().ToUpper(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // On failure the result is null and errorMessage is non-empty. Callers check the
                // message, not the return value.
                errorMessage = $"{ex.GetType().FullName} on converting GUID '{guid}' to a registry key name. {ex.Message}";

                condensedGuid = null;
            }

            return condensedGuid;
        }

        /// <summary>
        /// Converts a registry key string into a GUID.
        /// </summary>
        /// <param name="registryKey">The condensed string to convert.</param>
        /// <param name="errorMessage">The error message if conversion failed. Will be empty otherwise.</param>
        /// <returns>The equivalent GUID. Otherwise Guid.Empty value if conversion failed.</returns>
        public static Guid ConvertToGuid(string registryKey, out string errorMessage)
        {
            // Guid.Empty doubles as the failure value. Callers must check errorMessage, because a
            // packed key can also decode to all zeros.
            var reversedGuid = Guid.Empty;

            errorMessage = string.Empty;

            try
            {
                // Requires at least 32 characters. A shorter key throws in Substring or the
                // indexer and is reported through errorMessage. Characters past the 32nd are
                // ignored, and non-hex characters fail in the Guid constructor.
                var clearStringGuid = new StringBuilder();

                // First 3 groups reversed, then hyphenated groups with each pair of characters swapped
                clearStringGuid
                    .Append(new string(
                        registryKey.Substring(0, 8).Reverse().ToArray()))
                    .Append("-")
                    .Append(new string(registryKey.Substring(8, 4).Reverse().ToArray()))
                    .Append("-")
                    .Append(new string(
                        registryKey.Substring(12, 4).Reverse().ToArray()))
                    .Append("-")
                    .Append(registryKey[17])
                    .Append(registryKey[16])
                    .Append(registryKey[19])
                    .Append(registryKey[18])
                    .Append("-");

                // Last 12-chars, but continue with the pair inversions
                var packedTail = registryKey.Substring(20, 12);

                // Mirrors the pair swaps in ConvertFromGuid, so packing a GUID and then unpacking
                // it gives the same GUID back. For example, a packed tail "21436587A9CB" becomes
                // "123456789ABC".
                clearStringGuid
                    .Append(packedTail[1])
                    .Append(packedTail[0])
                    .Append(packedTail[3])
                    .Append(packedTail[2])
                    .Append(packedTail[5])
                    .Append(packedTail[4])
                    .Append(packedTail[7])
                    .Append(packedTail[6])
                    .Append(packedTail[9])
                    .Append(packedTail[8])
                    .Append(packedTail[11])
                    .Append(packedTail[10]);

                // Construct a GUID
                reversedGuid = new Guid(clearStringGuid.ToString());
            }
            catch (Exception ex)
            {
                errorMessage =
                    $"{ex.GetType().FullName} on converting registry key name '{registryKey}' to GUID. {ex.Message}";

                reversedGuid = Guid.Empty;
            }

            return reversedGuid;
        }
    }
}

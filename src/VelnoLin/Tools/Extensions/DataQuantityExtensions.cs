/*
 * Formats a byte count as readable text using binary multiples of 1024. It picks the largest unit
 * the value reaches and shows three decimals, in the current culture's number format. Counts below
 * 1024 print as whole bytes.
 */
using System;

namespace VelnoLin.Tools.Extensions
{
    public static class DataQuantityExtensions
    {
        public static string ToDataQuantityString(this int sizeInByte) => ToDataQuantityString((long)sizeInByte);

        public static string ToDataQuantityString(this long sizeInByte)
        {
            // The checks run from the largest unit down, so the first match wins. For example,
            // 1536 fails the TB, GB and MB tests and becomes 1536 / 1024 = 1.500 KB. Negative
            // counts fall through to the Byte branch.
            if (sizeInByte >= 1099511627776) // 1 TB
            {
                return string.Format("{0:0.000} TB", sizeInByte / (double)1099511627776);
            }
            else if (sizeInByte >= 1073741824) // 1 GB
            {
                return string.Format("{0:0.000} GB", sizeInByte / (double)1073741824);
            }
            else if (sizeInByte >= 1048576) // 1048576 Bytes in a MB (1024 * 1024 = 1048576 Bytes)
            {
                return string.Format("{0:0.000} MB", sizeInByte / (double)1048576);
            }
            else if (sizeInByte >= 1024) // 1024 Bytes in a KB
            {
                return string.Format("{0:0.000} KB", sizeInByte / (double)1024);
            }
            else
            {
                return string.Format("{0} Byte", sizeInByte);
            }
        }
    }
}

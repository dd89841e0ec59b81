/*
 * Turns a byte array into text by reading each pair of bytes as one UTF-16 code unit in the
 * machine's byte order, so six bytes become three characters; the parser uses it for database and
 * server names.
 */
using System;
using System.Text;

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    internal abstract class SqlServerBackupFileStringExtensions
    {
        public static string ConvertToString(byte[] textArray)
        {
            var stringBuilder = new StringBuilder(textArray.Length / 2);

            for (int i = 0; i < textArray.Length; i += 2)
            {
                stringBuilder.Append(ToChar(textArray, i));
            }

            return stringBuilder.ToString();
        }

        private static char ToChar(byte[] i, int j) => BitConverter.ToChar(i, j);
    }
}

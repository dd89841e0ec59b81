/*
 * Turns a file name into a .bak backup file name, prefixed with the guid text given at
 * construction.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.IO;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public class DatabaseBackupFileNameGenerator
    {
        public DatabaseBackupFileNameGenerator(string guid)
        {
            Assertion.NotNullOrEmpty(guid, () => guid);
            Guid = guid;
        }

        public string Guid { get; private set; }

        /// <summary>
        /// Keeps a single .bak extension. With Guid "abc", "db.BAK" becomes "abc_db.bak" because
        /// the extension match ignores case, while "db.mdf" becomes "abc_db.mdf.bak".
        /// </summary>
        public string GenerateDatabaseFileName(string fileName)
        {
            Assertion.NotNullOrEmpty(fileName, () => fileName);

            const string BakExtension = "bak";
            string extension = Path.GetExtension(fileName);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);

            return $".{BakExtension}".Equals(extension, StringComparison.InvariantCultureIgnoreCase)
                ? FileNameFormat(fileNameWithoutExtension)
                : FileNameFormat(fileName);

            // A local function may be declared after the return; it reads the Guid property of
            // this instance.
            string FileNameFormat(string fileNameOrWithoutExtension) => $"{Guid}_{fileNameOrWithoutExtension}.{BakExtension}";
        }
    }
}

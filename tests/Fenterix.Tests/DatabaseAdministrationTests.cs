using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evvovik.Data.DatabaseAdministration.SqlBackupFileCleanup;
using Xunit;

namespace Fenterix.Tests
{
    public class DatabaseAdministrationTests
    {
        private static readonly string[] Databases = { "PDATA_SQLEXPRESS", "SIDEXIS", "MASTER" };

        [Fact]
        public void TheCleanupKeepsTheNewestBackupSetsAndLeavesForeignFilesAlone()
        {
            var folder = Path.Combine(Path.GetTempPath(), "FenterixBackups", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Three daily sets, oldest first; each set's files share the GUID of one backup run.
                var sets = new List<string[]>();
                for (var day = 0; day < 3; day++)
                {
                    var guid = Guid.NewGuid().ToString();
                    sets.Add(Databases.Select(name => Path.Combine(folder, $"{guid}_{name}.bak")).ToArray());
                    foreach (var file in sets[day])
                    {
                        File.WriteAllText(file, day.ToString());
                        // Mono on Linux has no creation time of its own and takes the older of the file's times.
                        File.SetCreationTime(file, DateTime.Now.AddDays(day - 3));
                        File.SetLastWriteTime(file, DateTime.Now.AddDays(day - 3));
                    }
                }
                var foreign = Path.Combine(folder, "before-update.bak");
                File.WriteAllText(foreign, "kept");

                var result = new BackupFileCleanup().DeleteExpiredBackups(folder, 2, Databases);

                Assert.Equal(sets[0].OrderBy(f => f), result.DeleteResults.Where(r => r.DeletedSuccessfully).Select(r => r.File).OrderBy(f => f));
                Assert.Equal(sets[1].Concat(sets[2]).Concat(new[] { foreign }).OrderBy(f => f), Directory.GetFiles(folder).OrderBy(f => f));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheBackupRunsOnlyForSqlServer()
        {
            // The program reads the database system from the hibernate.cfg one folder above it, and resolves
            // its outside assemblies from the SOUP folder beside its working folder.
            var bin = Path.GetDirectoryName(typeof(DatabaseAdministrationTests).Assembly.Location);
            var exe = Path.Combine(bin, "Evvovik.Data.DatabaseAdministration.exe");
            File.WriteAllText(Path.Combine(bin, "..", "hibernate.cfg"),
                "<hibernate-configuration xmlns=\"urn:nhibernate-configuration-2.2\"><session-factory>" +
                "<property name=\"connection.driver_class\">NHibernate.Driver.SqlServerCeDriver</property>" +
                "<property name=\"connection.connection_string\">Data Source=pdata.sdf</property>" +
                "</session-factory></hibernate-configuration>");
            var root = Path.Combine(Path.GetTempPath(), "FenterixBackupRun", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "SOUP"));
            Directory.CreateDirectory(Path.Combine(root, "run"));
            var log = Path.Combine(bin, "Evvovik.Data.DatabaseAdministration.log");
            File.Delete(log);
            try
            {
                var start = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false, WorkingDirectory = Path.Combine(root, "run") };
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (var process = Process.Start(start))
                {
                    process.WaitForExit();
                    Assert.Equal(0, process.ExitCode);
                }

                var text = File.ReadAllText(log);
                Assert.Contains("Your databasetype SqlServerCe is not supported.", text);
                Assert.DoesNotContain("Database backup done.", text);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}

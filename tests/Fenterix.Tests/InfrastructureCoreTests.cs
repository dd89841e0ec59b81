using System;
using System.IO;
using VelnoLin.Infrastructure.Advanced.OdbcManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using VelnoLin.Infrastructure.Core.Processes;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The infrastructure core's process and folder handling as the provisioning operations use it.
    /// </summary>
    public class InfrastructureCoreTests
    {
        [Fact]
        public void ProcessHandlerRunsAProgramAndHandsBackItsExitCodeAndOutput()
        {
            var exitCode = ProcessHandler.StartProcessAndWait("/bin/echo", "hello world", null, ProcessHandler.Options.CreateNoWindow | ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, out var output, out var errorMessage);

            Assert.Equal(0, exitCode);
            Assert.Equal("hello world", output);
            Assert.Equal(string.Empty, errorMessage);
        }

        [Fact]
        public void ProcessHandlerReportsErrorTextExitCodesAndProgramsThatCannotStart()
        {
            var workingDirectory = Path.GetTempPath();
            var exitCode = ProcessHandler.StartProcessAndWait("/bin/sh", "-c \"pwd; echo broken >&2; exit 3\"", workingDirectory, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, out var output, out var errorMessage);
            Assert.Equal(3, exitCode);
            Assert.Equal("broken", errorMessage);
            Assert.Equal(Path.GetFullPath(workingDirectory).TrimEnd('/'), output);

            // Without ReadErrors the error text is not taken.
            Assert.Equal(3, ProcessHandler.StartProcessAndWait("/bin/sh", "-c \"echo broken >&2; exit 3\"", null, ProcessHandler.Options.None, out errorMessage));
            Assert.Equal(string.Empty, errorMessage);

            Assert.Null(ProcessHandler.StartProcessAndWait("/no/such/program", string.Empty, out errorMessage));
            Assert.Contains("/no/such/program", errorMessage);
            Assert.Null(ProcessHandler.StartProcessAndForget("/no/such/program", string.Empty, null, ProcessHandler.Options.None, out errorMessage));
            Assert.NotEmpty(errorMessage);

            using (var process = ProcessHandler.StartProcessAndForget("/bin/sh", "-c \"exit 4\"", null, ProcessHandler.Options.WaitForExit, out errorMessage))
            {
                Assert.True(process.HasExited);
                Assert.Equal(4, process.ExitCode);
            }
        }

        [Fact]
        public void LocalPathNamesAreParsedIntoRootFoldersAndFile()
        {
            var file = new LocalPathName("/var/log/app.log", false);
            Assert.True(file.IsValid);
            Assert.Equal("/", file.RootPath);
            Assert.Equal(new[] { "var", "log" }, file.Folders);
            Assert.Equal("app.log", file.FileName);
            Assert.Equal("/var/log", file.FolderFullPath);
            Assert.Equal("/var/log/app.log", file.ToString());

            Assert.Equal(LocalPathNameErrorCode.NoAbsolutePath, new LocalPathName("relative/path", true).ErrorCode);
            Assert.Equal(LocalPathNameErrorCode.NameIsEmpty, new LocalPathName(" ", true).ErrorCode);
            Assert.Equal(LocalPathNameErrorCode.FileNameIsMissing, new LocalPathName("/var/log/", false).ErrorCode);
            Assert.Equal(LocalPathNameErrorCode.FolderNameIsEmpty, new LocalPathName("/var//log", true).ErrorCode);
            Assert.Throws<InvalidOperationException>(() => new LocalPathName("relative", true).ToString());

            Assert.IsType<LocalPathName>(LocationNameFactory.CreateValidLocationName("/srv/media", true));
            Assert.Throws<InvalidLocationNameException>(() => LocationNameFactory.CreateValidLocationName("media", true));
        }

        [Fact]
        public void AnOdbcDataSourceWhoseParentRegistryKeyIsMissingDoesNotExist()
        {
            var exists = new OdbcHandler().DoesDataSourceExist(new DatasourceIdentifier("Fenterix-" + Guid.NewGuid().ToString("N")), out var errorMessage);

            Assert.False(exists);
            Assert.Equal(string.Empty, errorMessage);
        }

        [Fact]
        public void FolderHandlerCreatesChecksCopiesAndDeletesFolders()
        {
            var root = Path.Combine(Path.GetTempPath(), "folderhandler-" + Guid.NewGuid().ToString("N"));
            var folder = new LocalPathName(Path.Combine(root, "share", "media"), true);
            try
            {
                Assert.False(FolderHandler.ReliableExists(folder, out var errorMessage));
                Assert.Equal(string.Empty, errorMessage);
                FolderHandler.ReliableCreate(folder, out errorMessage);
                Assert.Equal(string.Empty, errorMessage);
                Assert.True(FolderHandler.ReliableExists(folder, out errorMessage));

                FileHandler.CreateFile(new LocalPathName(Path.Combine(folder.ToString(), "sub", "a.txt"), false), out errorMessage);
                Assert.Equal(string.Empty, errorMessage);
                // A file where a folder is expected is an error, not "missing".
                Assert.False(FolderHandler.ReliableExists(new LocalPathName(Path.Combine(folder.ToString(), "sub", "a.txt"), true), out errorMessage));
                Assert.NotEmpty(errorMessage);

                FolderHandler.CopyFolder(Path.Combine(root, "share"), Path.Combine(root, "copy"), "media", true, out errorMessage);
                Assert.Equal(string.Empty, errorMessage);
                Assert.True(File.Exists(Path.Combine(root, "copy", "media", "sub", "a.txt")));
                FolderHandler.CopyFolder(root, Path.Combine(root, "copy"), "missing", true, out errorMessage);
                Assert.NotEmpty(errorMessage);

                string deleteErrors = null;
                FolderHandler.DeleteFolder(Path.Combine(root, "copy"), 2, ref deleteErrors);
                Assert.Null(deleteErrors);
                Assert.False(Directory.Exists(Path.Combine(root, "copy")));

                Assert.True(FolderHandler.AreFoldersEqual(folder.ToString(), folder + "/"));
                Assert.Equal(folder + "/", FolderHandler.NormalizeFolderName(folder.ToString()));
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}

using System.Diagnostics;
using System.IO;
using Xunit;

namespace Fenterix.Tests
{
    public class WrapAndGoHandlerTests
    {
        private static int Run(string arguments, out string output)
        {
            var exe = Path.Combine(Path.GetDirectoryName(typeof(WrapAndGoHandlerTests).Assembly.Location), "WrapAndGoHandler.exe");
            var start = new ProcessStartInfo("mono", $"\"{exe}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void WithoutAnInstalledClientItStartsTheViewerSetupAndFailsWhenTheSetupIsMissing()
        {
            var missingMsi = Path.Combine(Path.GetTempPath(), "no-viewer-setup-here.msi");

            Assert.Equal(255, Run($"/i \"{Path.GetTempPath()}\" /l 1033 /e Client.exe /m \"{missingMsi}\"", out _));
        }

        [Fact]
        public void TooFewArgumentsShowTheHelp()
        {
            Assert.Equal(0, Run("/i somewhere", out var output));
            Assert.Contains("/m name of msi", output);
        }
    }
}

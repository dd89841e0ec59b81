using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.Processes
{
    /// <summary>
    /// Starts external programs (installers, sc.exe, netsh, robocopy, batch files) and hands back
    /// their exit code and the text they wrote. A program that cannot be started gives no exit code
    /// (null) and the reason in the error message; the error message is empty when nothing went wrong.
    /// </summary>
    public static class ProcessHandler
    {
        [Flags]
        public enum Options
        {
            None = 0,

            /// <summary>
            /// No console window.
            /// </summary>
            CreateNoWindow = 1,

            /// <summary>
            /// Started through the shell (file associations, verbs); its output cannot be read then.
            /// </summary>
            UseShellExecute = 2,

            /// <summary>
            /// Started elevated, through the shell's "runas" verb (an UAC prompt).
            /// </summary>
            AsAdministrator = 4,

            /// <summary>
            /// StartProcessAndForget waits, too, until the program has exited.
            /// </summary>
            WaitForExit = 8,

            /// <summary>
            /// Standard output is read and handed back as the output.
            /// </summary>
            ReadOutput = 16,

            /// <summary>
            /// Standard error is read and handed back as the error message.
            /// </summary>
            ReadErrors = 32
        }

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Runs the program without a window and waits for it; its standard error is the error message.
        /// </summary>
        public static int? StartProcessAndWait(string fileName, string arguments, out string errorMessage)
        {
            return StartProcessAndWait(fileName, arguments, null, Options.CreateNoWindow | Options.ReadErrors, out errorMessage);
        }

        public static int? StartProcessAndWait(string fileName, string arguments, string workingDirectory, Options options, out string errorMessage)
        {
            return StartProcessAndWait(fileName, arguments, workingDirectory, options, null, out _, out errorMessage);
        }

        public static int? StartProcessAndWait(string fileName, string arguments, string workingDirectory, Options options, out string output, out string errorMessage)
        {
            return StartProcessAndWait(fileName, arguments, workingDirectory, options, null, out output, out errorMessage);
        }

        /// <summary>
        /// Runs the program, as the given user if credentials are given, and waits until it has exited.
        /// </summary>
        public static int? StartProcessAndWait(string fileName, string arguments, string workingDirectory, Options options, UserCredentials userCredentials, out string output, out string errorMessage)
        {
            var outputText = new StringBuilder();
            var errorText = new StringBuilder();
            output = string.Empty;
            try
            {
                using (var process = new Process { StartInfo = CreateStartInfo(fileName, arguments, workingDirectory, options, userCredentials) })
                {
                    process.OutputDataReceived += (sender, args) => Append(outputText, args.Data);
                    process.ErrorDataReceived += (sender, args) => Append(errorText, args.Data);
                    if (!process.Start())
                    {
                        // The shell handed the file to a program that was already running.
                        errorMessage = string.Empty;
                        return null;
                    }

                    if (process.StartInfo.RedirectStandardOutput)
                        process.BeginOutputReadLine();
                    if (process.StartInfo.RedirectStandardError)
                        process.BeginErrorReadLine();

                    // Without a timeout this also waits for the end of the redirected streams.
                    process.WaitForExit();
                    output = outputText.ToString().Trim();
                    errorMessage = errorText.ToString().Trim();
                    return process.ExitCode;
                }
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on starting '{0}' with arguments '{1}'.", fileName, arguments);
                return null;
            }
        }

        /// <summary>
        /// Starts the program and returns it without waiting (unless <see cref="Options.WaitForExit"/>
        /// is given); null, with the reason in the error, if it could not be started.
        /// </summary>
        public static Process StartProcessAndForget(string fileName, string arguments, string workingDirectory, Options options, out string error)
        {
            try
            {
                var process = Process.Start(CreateStartInfo(fileName, arguments, workingDirectory, options & ~(Options.ReadOutput | Options.ReadErrors), null));
                if (options.HasFlag(Options.WaitForExit))
                    process?.WaitForExit();
                error = string.Empty;
                return process;
            }
            catch (Exception exception)
            {
                error = exception.ToLogMessage("Error on starting '{0}' with arguments '{1}'.", fileName, arguments);
                return null;
            }
        }

        /// <summary>
        /// Whether another process runs under the name of the current one.
        /// </summary>
        public static bool IsAnotherProcessWithSameNameAlreadyRunning()
        {
            using (var current = Process.GetCurrentProcess())
            {
                var others = Process.GetProcessesByName(current.ProcessName);
                var result = others.Any(process => process.Id != current.Id);
                foreach (var process in others)
                    process.Dispose();
                return result;
            }
        }

        /// <summary>
        /// Restores the main window of the process if it is minimized and brings it to the foreground.
        /// </summary>
        public static void BringProcessMainWindowToTop(Process process)
        {
            var handle = process.MainWindowHandle;
            if (handle == IntPtr.Zero)
                return;

            if (IsIconic(handle))
                ShowWindow(handle, SW_RESTORE);
            SetForegroundWindow(handle);
        }

        private static ProcessStartInfo CreateStartInfo(string fileName, string arguments, string workingDirectory, Options options, UserCredentials userCredentials)
        {
            var useShell = options.HasFlag(Options.UseShellExecute) || options.HasFlag(Options.AsAdministrator);
            var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
            {
                UseShellExecute = useShell,
                CreateNoWindow = options.HasFlag(Options.CreateNoWindow),
                RedirectStandardOutput = !useShell && options.HasFlag(Options.ReadOutput),
                RedirectStandardError = !useShell && options.HasFlag(Options.ReadErrors)
            };
            if (options.HasFlag(Options.CreateNoWindow))
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (options.HasFlag(Options.AsAdministrator))
                startInfo.Verb = "runas";
            if (!string.IsNullOrEmpty(workingDirectory))
                startInfo.WorkingDirectory = workingDirectory;

            if (userCredentials != null)
            {
                UserCredentialsExtensions.TrySplitDomainFromUsername(userCredentials.UserName, out var domain, out var userName);
                startInfo.UseShellExecute = false;
                startInfo.UserName = userName;
                startInfo.Domain = domain;
                startInfo.Password = userCredentials.GetSecurePasswordString();
                startInfo.LoadUserProfile = false;
            }

            return startInfo;
        }

        private static void Append(StringBuilder text, string line)
        {
            if (line == null)
                return;
            lock (text)
            {
                text.AppendLine(line);
            }
        }
    }
}

using System;
using System.IO;
using VelnoLin.Services.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Functionality to allow to start a program elevated via a UAC prompt..
    /// </summary>
    public static class ProgramStarter
    {
        /// <summary>
        /// Startes a program elevated through an UAC prompt (if the user allows it).
        /// </summary>
        /// <param name="programName">Program name (for logging purposes).</param>
        /// <param name="pathAndFilename">Location.</param>
        public static Response<bool> StartElevated(string programName, string pathAndFilename)
        {
            return StartElevated(programName, pathAndFilename, ProcessHandler.Options.AsAdministrator);
        }

        /// <summary>
        /// Startes a program elevated through an UAC prompt (if the user allows it).
        /// </summary>
        /// <param name="programName">Program name (for logging purposes).</param>
        /// <param name="pathAndFilename">Location.</param>
        public static Response<bool> StartHiddenElevated(string programName, string pathAndFilename)
        {
            // The flags are combined, so the process is both elevated and started without a
            // console window.
            return StartElevated(programName, pathAndFilename, ProcessHandler.Options.AsAdministrator | ProcessHandler.Options.CreateNoWindow);
        }

        /// <summary>
        /// Startes a program elevated through an UAC prompt (if the user allows it).
        /// </summary>
        /// <param name="programName">Program name (for logging purposes).</param>
        /// <param name="pathAndFilename">Location.</param>
        /// <param name="startProcessOptions"></param>
        private static Response<bool> StartElevated(string programName, string pathAndFilename, ProcessHandler.Options startProcessOptions)
        {
            try
            {
                // Assertion failures fall into the catch below and come back as an error response
                // instead of an exception.
                Assertion.NotNullOrWhiteSpace(programName, () => programName);
                Assertion.NotNullOrWhiteSpace(pathAndFilename, () => pathAndFilename);

                // Checked up front so a missing file gives a clear message naming the program and
                // path instead of a start failure.
                if (!File.Exists(pathAndFilename))
                {
                    return Response<bool>.CreateErrorResponse("Unable to find '{0}' in path '{1}'.", programName, pathAndFilename);
                }

                // Fire and forget: the process is not awaited, so success only means it was
                // launched, not that it finished or that elevation was granted.
                ProcessHandler.StartProcessAndForget(pathAndFilename, string.Empty, null, startProcessOptions, out string warnings);
                // Any warning text is treated as failure, even if the process may have started.
                if (!string.IsNullOrEmpty(warnings))
                {
                    return Response<bool>.CreateErrorResponse("Starting '{0}' in path '{1}' failed.", programName, pathAndFilename);
                }

                return new Response<bool> { Succeeded = true, Result = true };
            }
            catch (Exception exception)
            {
                // Every unexpected exception is converted to a failed response, so callers only
                // need to inspect Succeeded.
                return Response<bool>.CreateErrorResponse(exception, "Error on starting '{0}' in path '{1}'.", programName, pathAndFilename);
            }
        }
    }
}

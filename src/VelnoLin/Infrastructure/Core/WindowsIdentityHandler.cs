/*
 * Checks whether the current process's Windows identity is in the built-in Administrators role. It
 * returns false and fills an error message instead of throwing when the check fails.
 */
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core
{
    public abstract class WindowsIdentityHandler
    {
        /// <summary>
        /// Verifies whether the user, from whom the <see cref="WindowsIdentity"/> is taken, is an administrator.
        /// </summary>
        /// <returns>Boolean indicating whether the user is an administrator.</returns>
        public static bool IsAdministrator(out string errorMessage)
        {
            errorMessage = string.Empty;
            var isAdmin = false;

            try
            {
                var identity = WindowsIdentity.GetCurrent();

                if (identity == null)
                {
                    // A null identity is raised as an exception so the catch below reports it
                    // through errorMessage like any other failure.
                    throw new InvalidOperationException("Error retrieving current windows identity.");
                }

                var principal = new WindowsPrincipal(identity);

                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    isAdmin = true;
                }
            }
            catch (Exception exception)
            {
                errorMessage = exception.ToLogMessage("Error on retrieving current user's privileges.");
                // Every failure yields false, so callers must check errorMessage, which stays
                // empty on success, to tell "not an administrator" from "could not check".
                isAdmin = false;
            }

            return isAdmin;
        }
    }
}

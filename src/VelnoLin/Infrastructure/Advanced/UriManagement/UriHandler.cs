using System;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Infrastructure.Advanced.UriManagement
{
   /// <summary>
   /// Common actions on URLs
   /// </summary>
   public abstract class UriHandler
   {
      #region ExistsUrlReservation

      /// <summary>
      /// Checks if a reservation for the given URL exists
      /// </summary>
      /// <param name="url">Url for which must be checked whether any reservation exists</param>
      /// <param name="errorMessage">Error message or empty string</param>
      /// <returns>True or false depending on whether a reservation for the url exists</returns>
      public static bool ExistUrlReservation(string url, out string errorMessage)
      {
         // netsh prints reservations with a trailing slash, so the url is normalized to end in one
         // before the substring check below.
         if (!url.EndsWith("/"))
            url = url + "/";

         var command = "http show urlacl url=" + QuoteArgument(url);

         var retVal = ProcessHandler.StartProcessAndWait("netsh", command, null, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, out var output,
                                                     out errorMessage);

         // A positive exit code or any captured error text counts as failure; a null exit code on
         // its own is not treated as one.
         if (retVal != null && retVal > 0 || !string.IsNullOrEmpty(errorMessage))
         {
            errorMessage = "Could not determine the url: " + url + ", " + errorMessage;
            return false;
         }

         // This is a plain substring match, so a reservation whose url merely contains this one
         // also counts as existing.
         return output.Contains(url);
      }

      #endregion

      #region DeleteUrlReservations

      /// <summary>
      /// Deletes all URL reservation entries
      /// </summary>
      /// <param name="url">URL whose reservation entries should be deleted</param>
      /// <param name="errorMessage">Error message or empty string</param>
      public static void DeleteUrlReservations(string url, out string errorMessage)
      {
         try
         {
            var command = "http delete urlacl url=" + QuoteArgument(url);

            // Unlike the existence check, the url is passed as given, without adding a trailing
            // slash.
            var retVal = ProcessHandler.StartProcessAndWait("netsh", command, null, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, out errorMessage);

            if (retVal != null && retVal > 0 || !string.IsNullOrEmpty(errorMessage))
               errorMessage = string.Format("Could not delete reservations of URL '{0}'. Exit code: '{1}'. {2}", url, retVal, errorMessage);
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on deleting reservations of URL '{0}'.", url);
         }
      }

      #endregion

      /// <summary>
      /// Adds an URL reservation entry for a specific account
      /// </summary>
      /// <param name="sid">Security identifier of the account</param>
      /// <param name="url">URL</param>
      /// <param name="errorMessage">Error message ot empty string</param>
      public static void AddUrlReservationToAccount(SecurityIdentifier sid, string url, out string errorMessage)
      {
         var accountName = string.Empty;

         try
         {
            // The sid is resolved to an account name first because netsh takes the user by name;
            // if this throws, accountName stays empty in the message.
            accountName = SecurityIdentifierConverter.ConvertToAccountName(sid);

            // Only the url goes through QuoteArgument; the account name is wrapped in quotes
            // directly, without removing quotes it contains.
            var command = "http add urlacl url=" + QuoteArgument(url) + " user=\"" + accountName + "\" listen=yes";

            var retVal = ProcessHandler.StartProcessAndWait("netsh", command, null, ProcessHandler.Options.ReadOutput | ProcessHandler.Options.ReadErrors, out errorMessage);

            if (retVal != null && retVal > 0 || !string.IsNullOrEmpty(errorMessage))
               errorMessage = string.Format("Could not add reservation of URL '{0}' to account '{1}'. Exit code: '{2}'. {3}", url, accountName, retVal, errorMessage);
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Could not add reservation of URL '{0}' to account '{1}'.", url, accountName);
         }
      }

      /// <summary>
      /// Wraps a value in quotes so that it is passed as a single command line argument
      /// </summary>
      private static string QuoteArgument(string value)
      {
         // Embedded quotes are removed, not escaped, so they cannot end the argument early; null
         // becomes "".
         return "\"" + (value ?? string.Empty).Replace("\"", string.Empty) + "\"";
      }
   }
}

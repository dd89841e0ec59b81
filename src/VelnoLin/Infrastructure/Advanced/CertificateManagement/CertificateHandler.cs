using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Extensions.Logging;
using VelnoLin.Infrastructure.Core.Processes;

namespace VelnoLin.Infrastructure.Advanced.CertificateManagement
{
   public abstract class CertificateHandler
   {
      public static void RemoveCertificateFromLocalMachine(byte[] certBytes, string password, out string errorMessage)
      {
         try
         {
            // The out parameter is set first so every path assigns it; the catch block overwrites
            // it with the logged exception text.
            errorMessage = string.Empty;
            var x509CertCollection = new X509Certificate2Collection();
            x509CertCollection.Import(certBytes, password, X509KeyStorageFlags.PersistKeySet);

            var x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);

            // Every certificate in the imported bytes is removed, including any chain certificates
            // they carry; an exception partway through stops the loop with the rest still in the
            // store.
            foreach (X509Certificate2 cert in x509CertCollection)
            {
               x509Store.Remove(cert);
            }

            x509Store.Close();
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on removing certificate from Local Machine store.");
         }
      }

      public static void InstallCertificateToLocalMachine(byte[] certBytes, string password, out string errorMessage)
      {
         try
         {
            errorMessage = string.Empty;
            var x509CertCollection = new X509Certificate2Collection();
            // MachineKeySet puts the private key in the machine key store rather than the current
            // user's, and PersistKeySet keeps it after the imported objects are gone, so the key
            // stays usable by other accounts once permissions are granted below.
            x509CertCollection.Import(certBytes, password, X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.MachineKeySet);

            var x509Store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            x509Store.Open(OpenFlags.ReadWrite);

            foreach (var cert in x509CertCollection)
            {
               // Each certificate in the bytes goes into My, so a chain bundled with the leaf
               // lands in the personal store as well.
               x509Store.Add(cert);
            }
            x509Store.Close();
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on installing certificate to Local Machine store.");
         }
      }

      public static bool IsCertificateInstalledInLocalMachine(string thumbPrint, out string errorMessage)
      {
         errorMessage = string.Empty;

         try
         {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            // validOnly is false, so expired or untrusted certificates still count as installed.
            // On failure this method returns false just like "not found", so callers must check
            // errorMessage to tell the two apart.
            return store.Certificates.Find(X509FindType.FindByThumbprint, thumbPrint, false).Count > 0;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on finding certificate by thumbprint '{0}'.", thumbPrint);
            return false;
         }
      }

      public static bool IsThisCertificateBoundToPort(int port, string thumbPrint, out string errorMessage)
      {
         try
         {
            string args = string.Format(CultureInfo.InvariantCulture, "http show sslcert ipport=0.0.0.0:{0}", port);
            var exitCode = ProcessHandler.StartProcessAndWait("netsh", args, null, ProcessHandler.Options.ReadOutput, out string output, out errorMessage);

            // Exit code 0 means netsh listed a binding, 1 means none exists, and anything above 1
            // is treated as a failure of the check itself.
            if (!string.IsNullOrEmpty(errorMessage) || exitCode > 1)
            {
               errorMessage = $"Could not check whether certificate '{thumbPrint}' is bound to port '{port}'. Exit code: '{exitCode}'. {errorMessage}";
               return false;
            }

            // No binding on the port is a normal outcome, so errorMessage stays empty.
            if (exitCode == 1)
            {
               return false;
            }

            // Ordinal substring match that ignores letter case, so the thumbprint must have the same
            // spacing as netsh prints it or a bound certificate is reported as unbound.
            return output.IndexOf(thumbPrint, StringComparison.OrdinalIgnoreCase) >= 0;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on checking whether certificate '{0}' is bound to port '{1}'.", thumbPrint, port);
            return false;
         }
      }

      public static bool IsAnyCertificateBoundToPort(int port, out string errorMessage)
      {
         try
         {
            string args = string.Format(CultureInfo.InvariantCulture, "http show sslcert ipport=0.0.0.0:{0}", port);
            var exitCode = ProcessHandler.StartProcessAndWait("netsh", args, null, ProcessHandler.Options.ReadOutput, out string output, out errorMessage);

            if (!string.IsNullOrEmpty(errorMessage) || exitCode > 1)
            {
               errorMessage = $"Could not check whether any certificate is bound to port '{port}'. Exit code: '{exitCode}'. {errorMessage}";
               return false;
            }

            // Unlike the thumbprint check, any listed binding counts, whatever certificate it
            // uses.
            return exitCode == 0;
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on checking whether any certificate is bound to port '{0}'.", port);
            return false;
         }
      }

      /// <summary>
      ///   Binds certificate to port. If certificate is already bound to given port, nothing happens. If binding failed, 'errorMessage' is set.
      /// </summary>
      /// <param name="port">HTTPS port. Probably 443</param>
      /// <param name="thumbPrint">Certificate thumbprint without space between digits.</param>
      /// <param name="errorMessage">Error message in case it was not possible to bind certificate to port.</param>
      public static void BindCertificateToPort(int port, string thumbPrint, out string errorMessage)
      {
         try
         {
            // When the same thumbprint is already bound, nothing is added, so repeated calls leave
            // the binding as it is. A different certificate on the port is not detected here; the
            // add command then runs and whatever it reports becomes errorMessage.
            bool isAlreadyBound = IsThisCertificateBoundToPort(port, thumbPrint, out errorMessage);

            if (string.IsNullOrEmpty(errorMessage))
            {
               if (!isAlreadyBound)
               {
                  // The thumbprint is concatenated straight into the netsh arguments, so anything
                  // other than hex digits, such as the spaces in "AB CD", is rejected. An empty
                  // thumbprint passes, because Any over no characters is false.
                  if (thumbPrint.Any(c => !Uri.IsHexDigit(c)))
                  {
                     errorMessage = string.Format("Could not bind certificate '{0}' to port '{1}'. Invalid thumbprint.", thumbPrint, port);
                     return;
                  }

                  // The appid is a fixed GUID sent unchanged with every binding.
                  string args = "http add sslcert ipport=0.0.0.0:" + port.ToString(CultureInfo.InvariantCulture) + " certhash=" + thumbPrint +
                                " appid={00112233-4455-6677-8899-AABBCCDDEEFF}";
                  var exitCode = ProcessHandler.StartProcessAndWait("netsh", args, null, ProcessHandler.Options.ReadErrors, out errorMessage);

                  // Either text in errorMessage or any nonzero exit code counts as a failed add;
                  // the message is then rebuilt with the thumbprint, port and exit code.
                  if (!string.IsNullOrEmpty(errorMessage) || exitCode > 0)
                  {
                     errorMessage = string.Format("Could not bind certificate '{0}' to port '{1}'. Exit code: '{2}'. {3}", thumbPrint, port, exitCode, errorMessage);
                  }
               }
            }
            else
            {
               // The prefix tells callers that the bind was never attempted because the preceding
               // check failed.
               errorMessage = "Checking whether certificate is bound to port failed. " + errorMessage;
            }
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on binding certificate '{0}' to port '{1}'.", thumbPrint, port);
         }
      }

      public static void DeleteCertificateBindingFromPort(int port, out string errorMessage)
      {
         try
         {
            bool isAnyBoundToPort = IsAnyCertificateBoundToPort(port, out errorMessage);

            if (string.IsNullOrEmpty(errorMessage))
            {
               if (isAnyBoundToPort)
               {
                  string args = string.Format(CultureInfo.InvariantCulture, "http delete sslcert ipport=0.0.0.0:{0}", port);
                  var exitCode = ProcessHandler.StartProcessAndWait("netsh", args, null, ProcessHandler.Options.ReadErrors, out errorMessage);

                  // Any text in errorMessage or a nonzero exit code means the delete failed.
                  if (!string.IsNullOrEmpty(errorMessage) || exitCode > 0)
                  {
                     errorMessage = string.Format("Could not delete certificate binding from port '{0}'. ExitCode: {1}. {2}", port, exitCode, errorMessage);
                  }
               }
            }
            else
            {
               errorMessage = "Checking whether any certificate is bound to port failed. " + errorMessage;
            }
         }
         catch (Exception ex)
         {
            errorMessage = ex.ToLogMessage("Error on deleting certificate binding from port '{0}'.", port);
         }
      }

      /// <summary>
      ///   Grants rights to a certificate private key.
      ///   Make sure app (running as a service) has at least Read access.
      ///   The app should start running after service installation!!!
      /// </summary>
      /// <param name="thumbPrint">Certificate thumbprint</param>
      /// <param name="ntAccount">For instance: new NTAccount(@"NT SERVICE\SeService")</param>
      public static void GrantPermissionToCertificate(string thumbPrint, NTAccount ntAccount, CryptoKeyRights rights)
      {
         // There is no try block here, so exceptions from opening the store or changing the key's
         // access rules reach the caller; the using block disposes the access object after the
         // single call.
         using (var access = new CertificateAccessRightsStore(thumbPrint, StoreName.My, StoreLocation.LocalMachine))
         {
            access.GrantPermission(ntAccount, rights);
         }
      }

      /// <summary>
      ///   Returns true if given account has rights.
      /// </summary>
      /// <param name="thumbPrint">Certificate thumbprint</param>
      /// <param name="ntAccount">For instance: new NTAccount(@"NT SERVICE\SeService")</param>
      public static bool HasPermissionToCertificate(string thumbPrint, NTAccount ntAccount, CryptoKeyRights rights)
      {
         // Same store and lifetime as the grant method; the result comes entirely from
         // HasPermission.
         using (var access = new CertificateAccessRightsStore(thumbPrint, StoreName.My, StoreLocation.LocalMachine))
         {
            return access.HasPermission(ntAccount, rights);
         }
      }

      /// <summary>
      ///   Revokes rights to a certificate private key.
      /// </summary>
      /// <param name="thumbPrint">Certificate thumbprint</param>
      /// <param name="ntAccount">For instance: new NTAccount(@"NT SERVICE\SeService")</param>
      public static void DenyPermissionToCertificate(string thumbPrint, NTAccount ntAccount, CryptoKeyRights rights)
      {
         using (var access = new CertificateAccessRightsStore(thumbPrint, StoreName.My, StoreLocation.LocalMachine))
         {
            // This adds a denial for the account rather than removing a grant;
            // HasProhibitionToCertificate checks for it.
            access.DenyPermission(ntAccount, rights);
         }
      }

      /// <summary>
      ///   Returns true if given account has prohibition.
      /// </summary>
      /// <param name="thumbPrint">Certificate thumbprint</param>
      /// <param name="ntAccount">For instance: new NTAccount(@"NT SERVICE\SeService")</param>
      public static bool HasProhibitionToCertificate(string thumbPrint, NTAccount ntAccount, CryptoKeyRights rights)
      {
         using (var access = new CertificateAccessRightsStore(thumbPrint, StoreName.My, StoreLocation.LocalMachine))
         {
            // This reports on the denial that DenyPermissionToCertificate sets, not on missing
            // grants.
            return access.DoesAccountHaveProhibition(ntAccount, rights);
         }
      }
   }
}

/*
 * Opens a new Outlook mail through COM, fills in attachments, subject, body and recipient, then
 * sends it or shows it to the user. WriteMail first calls IsOutlookProfileConfigured. That check
 * looks for Outlook profile keys in the current user's registry and, if some exist, asks Outlook's
 * MAPI namespace for at least one account. The result is cached in static fields, so it is
 * computed once per process and shared by every instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Messaging.Email.Contracts;
// ReSharper disable ParameterHidesMember

namespace VelnoLin.Tools.Messaging.Email
{
    public class MapiEmailService : IMapiEmailService
    {
        /* Fields */
        private static bool _alreadyCheckedForInstallation;
        private static bool _outlookProfileConfigured;
        private bool _forceDetectionOverrule;

        /* Dependencies */
        private readonly ILogger _logger;

        #region LifeCycle

        /// <summary> LifeCycle-Method, initiate parameter from dependency container .</summary>
        public MapiEmailService(ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger(GetType());
            _forceDetectionOverrule = false;
        }

        #endregion

        /// <summary>
        /// Read only on the first, uncached detection; changing it after that changes nothing.
        /// </summary>
        public bool ForceDetectionOverrule { get => _forceDetectionOverrule; set => _forceDetectionOverrule = value; }

        public void WriteMail(IList<string> attachmentFiles, string subject = "", string body = "", string recipientAddress = "", bool sendDirectly = false)
        {
            if (!IsOutlookProfileConfigured())
            {
                throw new FenterixMapiClientNotFoundException();
            }

            // Starts Outlook's COM server through its class id; unlike during detection, a failure
            // here is not caught and reaches the caller.
            var application = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            _logger.Info($"Outlook version {application.Version} detected.");

            if (!(application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) is Microsoft.Office.Interop.Outlook._MailItem mailItem))
            {
                throw new FenterixCreateException("MAIL01 - Can not create email item via outlook.");
            }

            try
            {
                // Any failure while attaching, even on a later file, is rethrown as MAIL02, and
                // the mail is then neither sent nor displayed.
                attachmentFiles.ForEach((file, i) => mailItem.Attachments.Add(file, 1, i + 1, file));
            }
            catch (Exception exception)
            {
                throw new FenterixCreateException("MAIL02 - Attachment-Error: Could not attach files.", exception);
            }

            if (!subject.IsNullOrEmpty())
            {
                mailItem.Subject = subject;
            }

            if (!body.IsNullOrEmpty())
            {
                mailItem.Body = body;
            }

            if (!recipientAddress.IsNullOrEmpty())
            {
                // The Resolve result is ignored; an unresolved address does not stop the call.
                _ = mailItem.Recipients.Add(recipientAddress).Resolve();
            }

            // Sending needs both a recipient and sendDirectly. For example, sendDirectly true with
            // an empty address still only displays the mail for the user to finish.
            if (!recipientAddress.IsNullOrEmpty() & sendDirectly)
            {
                mailItem.Send();
            }
            else
            {
                mailItem.Display(Type.Missing);
            }
        }

        public bool IsOutlookProfileConfigured()
        {
            if (_alreadyCheckedForInstallation)
            {
                return _outlookProfileConfigured;
            }

            _alreadyCheckedForInstallation = true;

            if (ForceDetectionOverrule)
            {
                _outlookProfileConfigured = true;
                _logger.Info("User disabled outlook profile check => IsOutlookProfileConfigured is true.");
                return true;
            }

            try
            {
                // Outlook is started before any registry read, so a missing COM server throws here
                // and lands in the outer catch as no installation.
                var objOl = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                RegistryKey currentUserKey = Registry.CurrentUser;
                RegistryKey subKey = currentUserKey.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles");
                RegistryKey officeKey = currentUserKey.OpenSubKey(@"Software\Microsoft\Office\");

                if (subKey == null && officeKey == null)
                {
                    _logger.Info("No Outlook profiles detected.");
                    _outlookProfileConfigured = false;
                    return false;
                }

                var outlookProfileFound = false;
                if (officeKey != null)
                {
                    // Each Office subkey is checked for an Outlook\Profiles key with at least one
                    // subkey; the first such key ends the loop.
                    foreach (string officeKeyName in officeKey.GetSubKeyNames())
                    {
                        RegistryKey outlookProfileKey = officeKey.OpenSubKey(officeKeyName + "\\Outlook\\Profiles");
                        if (outlookProfileKey == null || outlookProfileKey.SubKeyCount <= 0)
                        {
                            continue;
                        }

                        outlookProfileFound = true;
                        break;
                    }
                }

                // Either source suffices; subKey may be null here, and the null-conditional
                // compare then counts as false.
                if (outlookProfileFound || subKey?.SubKeyCount > 0)
                {
                    try
                    {
                        var objNameSpace = objOl.GetNamespace("MAPI");
                        if (objNameSpace?.Accounts != null && objNameSpace.Accounts.Count > 0)
                        {
                            _outlookProfileConfigured = true;
                            _logger.Info("Configured Outlook profile detected.");
                            return true;
                        }

                        // Returns false without logging; the static result stays at its default
                        // false.
                        return false;
                    }
                    catch
                    {
                        // Any COM failure while reading the namespace is reported as no Outlook
                        // application rather than rethrown.
                        _logger.Info("No Outlook application detected.");
                        _outlookProfileConfigured = false;
                        return false;
                    }
                }

                _logger.Info("No configured Outlook profile detected.");
                _outlookProfileConfigured = false;
                return false;
            }
            catch
            {
                _logger.Info("Outlook profile detection: No Outlook installation found.");
                _outlookProfileConfigured = false;
                return false;
            }
        }
    }
}

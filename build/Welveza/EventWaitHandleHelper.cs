/*
 * Returns a handle to a named system event, opening it when it exists. When it does not exist,
 * creates it with an access list that grants the current user synchronize, modify,
 * change-permissions and read-permissions rights. When opening is refused, reopens it with only
 * permission rights, swaps a deny rule for an allow rule and opens it again. Returns null when
 * creation or the permission change fails.
 */
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Security.AccessControl;
using System.Threading;

namespace WELVEZA;
public class EventWaitHandleHelper
{
    public const string WELVEZA_PROXY_EVENT = "WelvezaProxyEvent";
    public const string SIDEXIS_EVENT = "SidexisEvent";
    private static readonly ILogger _logger = VelnoLin.Tools.Extensions.Logging.LoggerService.GetInstance().GetLogger(typeof(EventWaitHandleHelper));

    public static EventWaitHandle GetEventWaitHandle(string ewhName)
    {
        // At most one of these flags ends up true, and that flag picks the branch below. If both
        // stay false, the first open worked and that handle is returned.
        bool accessDenied = false;
        bool createModRights = false;
        EventWaitHandle ewh = null;
        try
        {
            ewh = EventWaitHandle.OpenExisting(ewhName);
        }
        catch (WaitHandleCannotBeOpenedException)
        {
            _logger.Info($"Named event with name {ewhName} does not exist.");
            createModRights = true;
        }
        catch (UnauthorizedAccessException ex)
        {
            _logger.Info($"Unauthorized access: {ex.Message}");
            accessDenied = true;
        }

        if (createModRights)
        {
            string userName = Environment.UserDomainName + "\\" + Environment.UserName;
            EventWaitHandleSecurity ewhSec = new EventWaitHandleSecurity();
            EventWaitHandleAccessRule ewhAccessRule =
                new EventWaitHandleAccessRule(userName,
                    EventWaitHandleRights.Synchronize | EventWaitHandleRights.Modify,
                    AccessControlType.Allow);
            ewhSec.AddAccessRule(ewhAccessRule);
            ewhAccessRule =
                new EventWaitHandleAccessRule(userName,
                    EventWaitHandleRights.ChangePermissions | EventWaitHandleRights.ReadPermissions,
                    AccessControlType.Allow);
            ewhSec.AddAccessRule(ewhAccessRule);

            // The event starts signaled and is manual-reset, so it stays signaled until some
            // caller resets it.
            ewh = new EventWaitHandle(true, EventResetMode.ManualReset, ewhName, out var createdNew, ewhSec);
            // createdNew is false when another process created an event with this name after the
            // failed open above.
            if (!createdNew)
            {
                _logger.Error(string.Format("Unable to create the event with name {0}", ewhName));
                return null;
            }

            _logger.Info(string.Format("Named event with name {0} created.", ewhName));

        }
        else if (accessDenied)
        {
            try
            {
                // Permission rights alone are enough to read and rewrite the access list, even
                // while Synchronize and Modify are denied.
                ewh = EventWaitHandle.OpenExisting(ewhName, EventWaitHandleRights.ChangePermissions | EventWaitHandleRights.ReadPermissions);
                var currentRights = ewh.GetAccessControl();

                var userName = Environment.UserDomainName + "\\" + Environment.UserName;
                var importantAccessRule =
                    new EventWaitHandleAccessRule(userName,
                        EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
                        AccessControlType.Deny);
                // Removes the deny entry for Modify and Synchronize for this user. Without this,
                // the deny would still override the allow added next.
                currentRights.RemoveAccessRule(importantAccessRule);
                importantAccessRule =
                    new EventWaitHandleAccessRule(userName,
                        EventWaitHandleRights.Modify | EventWaitHandleRights.Synchronize,
                        AccessControlType.Allow);
                currentRights.AddAccessRule(importantAccessRule);

                ewh.SetAccessControl(currentRights);
                _logger.Info("Updated event security.");
                // Reopens with the default rights, which the new rule now allows, and replaces the
                // permissions-only handle.
                ewh = EventWaitHandle.OpenExisting(ewhName);
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.Error($"Unable to change permissions: {ex.Message}");
                ewh = null;
            }
        }
        return ewh;
    }
}

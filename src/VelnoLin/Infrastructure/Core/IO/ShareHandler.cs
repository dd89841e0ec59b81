using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Infrastructure.Core.IO
{
    /// <summary>
    /// Creates, lists, resolves and deletes Windows file shares through the network management API
    /// (Netapi32). The methods with an error message report failures there instead of throwing.
    /// </summary>
    public static class ShareHandler
    {
        private const int NERR_Success = 0;
        private const int NERR_NetNameNotFound = 2310;
        private const int ShareRetryWaitInMs = 500;

        /// <summary>
        /// The disk shares of the server that are not special (administrative) shares.
        /// </summary>
        public static List<string> ListDiskShares(string serverName, out string errorMessage, out CoreErrorDescriptor errorDescriptor)
        {
            errorMessage = string.Empty;
            errorDescriptor = new CoreErrorDescriptor(InfrastructureCoreComponentCode.ShareHandler);
            try
            {
                var shares = EnumerateShares(serverName)
                    .Where(share => (share.shi1_type & (uint)ShareWin32Api.SHARE_TYPE.STYPE_SPECIAL) == 0 &&
                                    (share.shi1_type & 0xFF) == (uint)ShareWin32Api.SHARE_TYPE.STYPE_DISKTREE)
                    .Select(share => share.shi1_netname)
                    .ToList();
                if (!shares.Any())
                {
                    errorMessage = "No accessible shares found on server '" + serverName + "'.";
                    errorDescriptor = new CoreErrorDescriptor(InfrastructureCoreComponentCode.ShareHandler, ShareHandlerErrorCode.NoAccesableSharesFound);
                }

                return shares;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on listing the shares of server '{0}'.", serverName);
                errorDescriptor = CoreErrorDescriptor.CreateExceptionDescriptor(InfrastructureCoreComponentCode.ShareHandler);
                return new List<string>();
            }
        }

        /// <summary>
        /// Whether the share of the UNC name exists on its host.
        /// </summary>
        public static bool Exists(UncName uncName, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                return TryGetShareInfo(uncName.HostName, uncName.ShareName, out _);
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on checking whether share '{0}' exists.", uncName.ToLogMessageInternal());
                return false;
            }
        }

        /// <summary>
        /// The local path that the UNC name stands for on this computer (the share's folder plus the
        /// name's object part); <see cref="LocalPathName.Empty"/> if the share does not exist.
        /// </summary>
        public static LocalPathName GetLocalPath(UncName uncName)
        {
            if (!TryGetShareInfo(uncName.HostName, uncName.ShareName, out var shareInfo))
                return LocalPathName.Empty;

            var path = string.IsNullOrEmpty(uncName.ObjectName) ? shareInfo.shi502_path : System.IO.Path.Combine(shareInfo.shi502_path, uncName.ObjectName);
            return new LocalPathName(path, uncName.IsFolder);
        }

        /// <summary>
        /// Shares the local folder under the share name, granting the given accounts their rights;
        /// an existing share of that name is kept and reported through shareExists.
        /// </summary>
        public static void CreateShare(string hostName, string localPath, string shareName, string description, IEnumerable<ShareCredentialDescriptor> shareCredentialDescriptors, out bool shareExists, out string errorMessage)
        {
            errorMessage = string.Empty;
            shareExists = false;
            try
            {
                if (TryGetShareInfo(hostName, shareName, out _))
                {
                    shareExists = true;
                    return;
                }

                AddShare(hostName, localPath, shareName, description, shareCredentialDescriptors);
                shareExists = true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.ToLogMessage("Error on creating share '{0}' for '{1}' on host '{2}'.", shareName, localPath, hostName);
            }
        }

        /// <summary>
        /// Creates the share and waits until the server lists it.
        /// </summary>
        /// <exception cref="TimeoutException">The share did not show up in time.</exception>
        public static void CreateShare(string server, string localPath, string shareName, string description, IEnumerable<ShareCredentialDescriptor> shareCredentialDescriptors, int timeoutInMs, CancellationToken cancellationToken)
        {
            CreateShare(server, localPath, shareName, description, shareCredentialDescriptors, out _, out var errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
                throw new InvalidOperationException(errorMessage);

            WaitUntil(() => TryGetShareInfo(server, shareName, out _), timeoutInMs, cancellationToken, "Share '" + shareName + "' was not created on '" + server + "' in time.");
        }

        /// <summary>
        /// Deletes the share; shareExists tells whether it still exists afterwards.
        /// </summary>
        public static void DeleteShare(string hostName, string shareName, out bool shareExists, out string errorMessage)
        {
            errorMessage = string.Empty;
            shareExists = false;
            try
            {
                var result = ShareWin32Api.NetShareDel(hostName, shareName, 0);
                if (result != NERR_Success && result != NERR_NetNameNotFound)
                {
                    shareExists = true;
                    errorMessage = string.Format("Deleting share '{0}' on host '{1}' failed with error {2}.", shareName, hostName, result);
                }
            }
            catch (Exception ex)
            {
                shareExists = true;
                errorMessage = ex.ToLogMessage("Error on deleting share '{0}' on host '{1}'.", shareName, hostName);
            }
        }

        /// <summary>
        /// Deletes the share and waits until the server no longer lists it.
        /// </summary>
        /// <exception cref="TimeoutException">The share was still there after the timeout.</exception>
        public static void DeleteShare(string server, string shareName, int timeoutInMs, CancellationToken cancellationToken)
        {
            DeleteShare(server, shareName, out _, out var errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
                throw new InvalidOperationException(errorMessage);

            WaitUntil(() => !TryGetShareInfo(server, shareName, out _), timeoutInMs, cancellationToken, "Share '" + shareName + "' was not deleted on '" + server + "' in time.");
        }

        private static void WaitUntil(Func<bool> condition, int timeoutInMs, CancellationToken cancellationToken, string timeoutMessage)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (stopwatch.ElapsedMilliseconds > timeoutInMs)
                    throw new TimeoutException(timeoutMessage);
                Thread.Sleep(ShareRetryWaitInMs);
            }
        }

        private static IEnumerable<ShareWin32Api.SHARE_INFO_1> EnumerateShares(string serverName)
        {
            var buffer = IntPtr.Zero;
            int entriesRead = 0, totalEntries = 0, resumeHandle = 0;
            try
            {
                var result = ShareWin32Api.NetShareEnum(serverName, 1, ref buffer, ShareWin32Api.MAX_PREFERRED_LENGTH, ref entriesRead, ref totalEntries, ref resumeHandle);
                if (result != NERR_Success)
                    throw new InvalidOperationException(string.Format("Listing the shares of '{0}' failed with error {1}.", serverName, result));

                var size = Marshal.SizeOf(typeof(ShareWin32Api.SHARE_INFO_1));
                var shares = new List<ShareWin32Api.SHARE_INFO_1>();
                for (var index = 0; index < entriesRead; index++)
                    shares.Add((ShareWin32Api.SHARE_INFO_1)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + index * size), typeof(ShareWin32Api.SHARE_INFO_1)));
                return shares;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    ShareWin32Api.NetApiBufferFree(buffer);
            }
        }

        private static bool TryGetShareInfo(string serverName, string shareName, out ShareWin32Api.SHARE_INFO_502 shareInfo)
        {
            shareInfo = default(ShareWin32Api.SHARE_INFO_502);
            var buffer = IntPtr.Zero;
            try
            {
                var result = NetShareGetInfo(serverName, shareName, 502, out buffer);
                if (result == NERR_NetNameNotFound)
                    return false;
                if (result != NERR_Success)
                    throw new InvalidOperationException(string.Format("Reading share '{0}' on '{1}' failed with error {2}.", shareName, serverName, result));

                shareInfo = (ShareWin32Api.SHARE_INFO_502)Marshal.PtrToStructure(buffer, typeof(ShareWin32Api.SHARE_INFO_502));
                return true;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                    ShareWin32Api.NetApiBufferFree(buffer);
            }
        }

        /// <summary>
        /// Adds the share with a security descriptor that allows each account its rights.
        /// </summary>
        private static void AddShare(string hostName, string localPath, string shareName, string description, IEnumerable<ShareCredentialDescriptor> shareCredentialDescriptors)
        {
            var acl = new RawAcl(GenericAcl.AclRevision, 0);
            foreach (var descriptor in shareCredentialDescriptors ?? Enumerable.Empty<ShareCredentialDescriptor>())
                acl.InsertAce(acl.Count, new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, (int)descriptor.FileSystemRights, descriptor.WindowsAccountDescriptor.ToSecurityIdentifier(), false, null));

            var securityDescriptor = new RawSecurityDescriptor(ControlFlags.DiscretionaryAclPresent, null, null, null, acl);
            var binaryDescriptor = new byte[securityDescriptor.BinaryLength];
            securityDescriptor.GetBinaryForm(binaryDescriptor, 0);

            var descriptorBuffer = Marshal.AllocHGlobal(binaryDescriptor.Length);
            var infoBuffer = IntPtr.Zero;
            try
            {
                Marshal.Copy(binaryDescriptor, 0, descriptorBuffer, binaryDescriptor.Length);
                var info = new ShareWin32Api.SHARE_INFO_502
                {
                    shi502_netname = shareName,
                    shi502_type = (uint)ShareWin32Api.SHARE_TYPE.STYPE_DISKTREE,
                    shi502_remark = description,
                    shi502_permissions = 0,
                    shi502_max_uses = -1,
                    shi502_path = localPath,
                    shi502_security_descriptor = descriptorBuffer
                };
                infoBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(info));
                Marshal.StructureToPtr(info, infoBuffer, false);

                var result = ShareWin32Api.NetShareAdd(hostName, 502, infoBuffer, IntPtr.Zero);
                if (result != NERR_Success)
                    throw new InvalidOperationException(string.Format("Adding share '{0}' for '{1}' on '{2}' failed with error {3}.", shareName, localPath, hostName, result));
            }
            finally
            {
                if (infoBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(infoBuffer);
                Marshal.FreeHGlobal(descriptorBuffer);
            }
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareGetInfo(string serverName, string netName, int level, out IntPtr bufPtr);
    }
}

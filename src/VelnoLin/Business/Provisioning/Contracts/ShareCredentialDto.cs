/*
 * Pairs a Windows account, given as an account type plus an info string, with the file system
 * rights that apply to it on a share.
 */
using System.Security.AccessControl;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Business.Provisioning.Contracts
{
    /// <summary>
    /// Credentials for operating on network share
    /// </summary>
    public class ShareCredentialDto
    {
        public WindowsAccountType WindowsAccountType { get; set; }
        public string WindowsAccountInfo { get; set; }

        public FileSystemRights FileSystemRights { get; set; }
    }
}

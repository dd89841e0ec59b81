/*
 * Maps share credentials between the DTO and the descriptor form, in both directions, choosing
 * from the account type how the single WindowsAccountInfo string is read or written. The string
 * holds a plain account name, a WellKnownSidType member name, or a SID in string form.
 * FileSystemRights passes through unchanged both ways. An account type not listed in a switch
 * throws ArgumentOutOfRangeException.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.IO;
using System;
using System.Security.Principal;
using WindowsAccountDescriptor = VelnoLin.Infrastructure.Core.WindowsAccountDescriptor;
using WindowsAccountType = VelnoLin.Infrastructure.Core.WindowsAccountType;

namespace VelnoLin.Business.Provisioning.Extensions
{
    public static class ShareCredentialConverterExtensions
    {
        public static ShareCredentialDescriptor ToShareCredentialDescriptor(this ShareCredentialDto shareCredentialDto)
        {
            // Every case that does not throw replaces this default value before the return.
            var descriptor=default(WindowsAccountDescriptor);
            switch(shareCredentialDto.WindowsAccountType)
            {
                case WindowsAccountType.AccountName:
                    descriptor=new WindowsAccountDescriptor(shareCredentialDto.WindowsAccountInfo);
                    break;
                case WindowsAccountType.WellKnownSidType:
                    // The parse ignores case, so "worldsid" and "WorldSid" give the same member;
                    // Enum.TryParse also accepts numeric strings.
                    if (Enum.TryParse(shareCredentialDto.WindowsAccountInfo, true, out WellKnownSidType wellKnownSidType))
                    {
                        descriptor=new WindowsAccountDescriptor(wellKnownSidType);
                        // This break is reached only after a successful parse, so a failed parse
                        // falls through to the throw below instead of returning the default
                        // descriptor.
                        break;
                    }
                    throw new InvalidCastException($"Cannot cast '{shareCredentialDto.WindowsAccountInfo}' to WellKnownSidType");
                case WindowsAccountType.SecurityIdentifier:
                    // The SecurityIdentifier constructor throws if the text is not a valid SID
                    // string.
                    descriptor=new WindowsAccountDescriptor(new SecurityIdentifier(shareCredentialDto.WindowsAccountInfo));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ShareCredentialDescriptor {WindowsAccountDescriptor = descriptor, FileSystemRights = shareCredentialDto.FileSystemRights};
        }

        public static ShareCredentialDto ToShareCredentialDto(this ShareCredentialDescriptor shareCredentialDescriptor)
        {
            WindowsAccountType windowsAccountType;
            string windowsAccountInfo;
            switch (shareCredentialDescriptor.WindowsAccountDescriptor.AccountType)
            {
                case WindowsAccountType.AccountName:
                    windowsAccountType = WindowsAccountType.AccountName;
                    windowsAccountInfo = shareCredentialDescriptor.WindowsAccountDescriptor.AccountName;
                    break;
                case WindowsAccountType.WellKnownSidType:
                    windowsAccountType = WindowsAccountType.WellKnownSidType;
                    // Writes the member name, which the case-insensitive parse in
                    // ToShareCredentialDescriptor turns back into the same value.
                    windowsAccountInfo = shareCredentialDescriptor.WindowsAccountDescriptor.WellKnownSidType.ToString();
                    break;
                case WindowsAccountType.SecurityIdentifier:
                    windowsAccountType = WindowsAccountType.SecurityIdentifier;
                    // The string form of the SID is what the SecurityIdentifier(string)
                    // constructor reads, so converting a descriptor to a DTO and back gives an
                    // equal identifier.
                    windowsAccountInfo = shareCredentialDescriptor.WindowsAccountDescriptor.SecurityIdentifier.ToString();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return new ShareCredentialDto { WindowsAccountType = windowsAccountType, WindowsAccountInfo = windowsAccountInfo, FileSystemRights = shareCredentialDescriptor.FileSystemRights};
        }
    }
}

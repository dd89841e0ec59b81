/*
 * Turns a WindowsAccountDescriptor into a SecurityIdentifier or NTAccount by branching on its
 * AccountType. Every public method goes through DoConvertToSecurityIdentifier, and the Try variant
 * turns any exception into a log message instead of throwing.
 */
using VelnoLin.Infrastructure.Core.Exceptions;
using System;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Core;

public static class WindowsAccountDescriptorExtensions
{
    /// <summary>
    /// Does not throw: a null descriptor or a failed lookup gives false, a null identifier and the
    /// text from ToLogMessage; on success errorMessage stays empty.
    /// </summary>
    public static bool TryConvertToSecurityIdentifier(this WindowsAccountDescriptor windowsAccountDescriptor, out SecurityIdentifier? securityIdentifier, out string errorMessage)
    {
        securityIdentifier = null;
        errorMessage = string.Empty;

        try
        {
            securityIdentifier = DoConvertToSecurityIdentifier(windowsAccountDescriptor);

            return true;
        }
        catch (Exception exception)
        {
            errorMessage = exception.ToLogMessage("Error during converting to security identifier.");

            return false;
        }
    }
    
    public static NTAccount ToNTAccount(this WindowsAccountDescriptor windowsAccountDescriptor)
    {
        if (windowsAccountDescriptor == null)
        {
            throw new ArgumentNullException(nameof(windowsAccountDescriptor));
        }

        var securityIdentifier = DoConvertToSecurityIdentifier(windowsAccountDescriptor);

        // Translate maps the SID to an account name; if the cast gives null,
        // InvalidOperationException is thrown rather than returning null.
        return securityIdentifier.Translate(typeof(NTAccount)) as NTAccount ?? throw new InvalidOperationException($"Cannot convert SID '{securityIdentifier}' to NTAccount.");
    }

    public static SecurityIdentifier ToSecurityIdentifier(this WindowsAccountDescriptor windowsAccountDescriptor)
    {
        return DoConvertToSecurityIdentifier(windowsAccountDescriptor);
    }

    private static SecurityIdentifier DoConvertToSecurityIdentifier(this WindowsAccountDescriptor windowsAccountDescriptor)
    {
        if (windowsAccountDescriptor == null)
        {
            throw new ArgumentNullException(nameof(windowsAccountDescriptor));
        }

        // Only the field matching AccountType is read, so a descriptor of AccountName type ignores
        // its WellKnownSidType and SecurityIdentifier values.
        switch (windowsAccountDescriptor.AccountType)
        {
            case WindowsAccountType.WellKnownSidType:
                return SecurityIdentifierConverter.ConvertToSecurityIdentifier(windowsAccountDescriptor.WellKnownSidType);

            case WindowsAccountType.AccountName:
                return SecurityIdentifierConverter.ConvertAccountNameToSecurityIdentifier(windowsAccountDescriptor.AccountName);

            case WindowsAccountType.SecurityIdentifier:
                return windowsAccountDescriptor.SecurityIdentifier;

            default:
                // Reached only for AccountType values outside the three handled cases.
                throw new ArgumentOutOfRangeException($"Account type: '{windowsAccountDescriptor.AccountType}'.");
        }
    }
}

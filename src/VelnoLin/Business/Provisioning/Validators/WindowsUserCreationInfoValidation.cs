#nullable enable
#region

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

#endregion

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// This Validation Defines rules pertaining to Windows User Creation Info entiities
    /// </summary>
    public static class WindowsUserCreationInfoValidation
    {
        /// <summary>
        /// Assert the validity of a <see cref="IWindowsUserCreationInfo"/> object
        /// </summary>
        /// <param name="windowsUserCreationInfo"><see cref="IWindowsUserCreationInfo"/> to be validated</param>
        /// <exception cref="AssertionException">Thrown when the object is not valid</exception>
        public static void Assert(this IWindowsUserCreationInfo windowsUserCreationInfo)
        {
            // The object is checked for null before its properties are read.
            Assertion.NotNull(windowsUserCreationInfo, () => windowsUserCreationInfo);
            Assertion.NotNullOrWhiteSpace(windowsUserCreationInfo.Username, () => windowsUserCreationInfo.Username);
            // The password only needs a non-whitespace character; no length or complexity rule is
            // applied here.
            Assertion.NotNullOrWhiteSpace(windowsUserCreationInfo.Password, () => windowsUserCreationInfo.Password);
        }
    }
}

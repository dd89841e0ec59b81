using System;
using Evvovik.Sidexis.PasswordTool.Helpers;
using Evvovik.Sidexis.PasswordTool.Models;
using VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;
using Xunit;

namespace Fenterix.Tests
{
    /// <summary>
    /// The password tool's rules, through its own classes that hold no WPF type (its view models apply them).
    /// </summary>
    public class PasswordToolTests
    {
        [Fact]
        public void The_standard_passwords_are_refused_and_the_administrator_password_follows_the_policy()
        {
            // Every password view model refuses the installation's standard passwords (exact, case-sensitive match).
            Assert.True(PasswordValidatorHelper.IsStandardPassword("<DEFAULT_PASSWORD_1>"));
            Assert.True(PasswordValidatorHelper.IsStandardPassword("<DEFAULT_PASSWORD_2>"));
            Assert.False(PasswordValidatorHelper.IsStandardPassword("<default_password_1>"));
            Assert.False(PasswordValidatorHelper.IsStandardPassword(null));

            // The administrator's password: eight characters at least, with lower and upper case, a digit and a sign.
            Assert.Matches(PasswordPolicyHelper.ValidationPattern, "Abcdef1!");
            Assert.DoesNotMatch(PasswordPolicyHelper.ValidationPattern, "Abcde1!");
            Assert.DoesNotMatch(PasswordPolicyHelper.ValidationPattern, "abcdefg1!");
            Assert.DoesNotMatch(PasswordPolicyHelper.ValidationPattern, "Abcdefgh!");
            Assert.DoesNotMatch(PasswordPolicyHelper.ValidationPattern, "Abcdefgh1");
        }

        [Fact]
        public void Only_a_change_neither_cancelled_nor_failed_counts_for_the_printout()
        {
            Assert.True(new PasswordChangeResult { Password = "Abcdef1!" }.PasswordChangedSuccessfully);
            Assert.False(new PasswordChangeResult { Canceled = true }.PasswordChangedSuccessfully);
            Assert.False(new PasswordChangeResult { Exception = new InvalidOperationException() }.PasswordChangedSuccessfully);
        }
    }
}

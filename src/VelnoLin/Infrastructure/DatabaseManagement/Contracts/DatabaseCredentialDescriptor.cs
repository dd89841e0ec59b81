/*
 * Carries a database user name and password, with a check that both are non-blank and a log text
 * that prints the user name but always masks the password as '***'.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public static class DatabaseCredentialDescriptorExtensions
    {
        public static void Assert(this DatabaseCredentialDescriptor credentialDescriptor)
        {
            Assertion.NotNull(credentialDescriptor, () => credentialDescriptor);
            Assertion.NotNullOrWhiteSpace(credentialDescriptor.UserName, () => credentialDescriptor.UserName);
            Assertion.NotNullOrWhiteSpace(credentialDescriptor.Password, () => credentialDescriptor.Password);
        }

        /// <summary>
        /// The password value is never read here, so a null password and a set password produce the
        /// same text.
        /// </summary>
        public static string ToLogMessage(this DatabaseCredentialDescriptor databaseCredentialDescriptor)
        {
            return databaseCredentialDescriptor != null
                ? $"Credential descriptor: User name: '{databaseCredentialDescriptor.UserName}'. Password: '***'."
                : "Credential descriptor: null.";
        }
    }

    public class DatabaseCredentialDescriptor
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Model;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using Xunit;

namespace Fenterix.Tests
{
    public class AssertionTests
    {
        [Fact]
        public void MissingValueFailsWithTheNameOfTheMemberChecked()
        {
            var withoutAccount = new FileCredentialDescriptor { FilePath = @"C:\Data" };
            var missing = Assert.Throws<FenterixInvalidValueException>(() => withoutAccount.Assert());
            Assert.Equal("credentialDescriptor.WindowsAccountDescriptor", missing.ValueName);
            Assert.Contains("'credentialDescriptor.WindowsAccountDescriptor'", missing.Message);

            var withoutPath = new FileCredentialDescriptor { WindowsAccountDescriptor = new WindowsAccountDescriptor("Users"), FilePath = "" };
            var empty = Assert.Throws<FenterixInvalidValueException>(() => withoutPath.Assert());
            Assert.Equal("credentialDescriptor.FilePath", empty.ValueName);
            Assert.Equal("String must not be empty.", empty.Hint);
        }

        [Fact]
        public void FailedConditionThrowsItsMessageFormattedWithTheArguments()
        {
            var request = new CertificateRequest { SslPorts = new[] { 443, 0 } };

            var failure = Assert.Throws<FenterixAssertionFailedException>(() => request.Assert());

            Assert.EndsWith("SSL port must be positive value. Actual value: '0'.", failure.Message);
        }

        private class CertificateRequest : IInstallCertificate
        {
            public string CertificateAssembly => "Fenterix.Certificates";
            public string CertificatePassword => "secret";
            public string CertificateResource => "server.pfx";
            public IEnumerable<CertificateRightsDescriptor> CertificateRights => new CertificateRightsDescriptor[0];
            public string CertificateThumbPrint => "AB12";
            public int[] SslPorts { get; set; }
        }
    }
}

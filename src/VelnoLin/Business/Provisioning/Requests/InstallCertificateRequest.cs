/*
 * Describes a certificate installation: where the certificate resource lives, its thumbprint and
 * password, the access rights to grant and the SSL ports. All of it is read through
 * IInstallCertificate, and the same view feeds the shared log helper.
 */
#region using

using System.Collections.Generic;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Extensions;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

#endregion

namespace VelnoLin.Business.Provisioning.Requests
{
	public class InstallCertificateRequest : IActionRequest, IInstallCertificate
	{
		#region construction

		/// <summary>
		/// The four string fields start as string.Empty rather than null, and because they are
		/// readonly they can change only in an initializer or constructor.
		/// </summary>
		readonly string certificateAssembly = string.Empty;
		readonly string certificateResource = string.Empty;
		readonly string certificateThumbPrint = string.Empty;
		readonly string certificatePassword = string.Empty;
		readonly IEnumerable<CertificateRightsDescriptor> certificateRights;
		readonly int[] sslPorts;
		
		#endregion

		#region attributes

		public string CertificateAssembly => certificateAssembly;
		public string CertificateResource => certificateResource;
		public string CertificateThumbPrint => certificateThumbPrint;
		public string CertificatePassword => certificatePassword;
		public IEnumerable<CertificateRightsDescriptor> CertificateRights => certificateRights;
		/// <summary>
		/// Returns the array itself, so element writes by one reader are visible to every later
		/// reader.
		/// </summary>
		public int[] SslPorts => sslPorts;

		#endregion

		#region debug

		public string ToLogMessageInternal() => LogMessageExtensions.ToLogMessageInternal((IInstallCertificate)this);

		#endregion
	}
}

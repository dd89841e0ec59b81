/*
 * Guards media-share provisioning. The extension asserts that a setup command carries both
 * share-info objects, their NetShare and NTFS credential descriptor collections, and the secure
 * mandatory folder list. The second method throws when the media-share drive equals the root of
 * the system drive. Neither method holds state.
 */
using System;
using System.IO;
using System.Text;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Validators
{
	public static class MediaShareValidation
	{
		/// <summary>
		/// The checks run top-down, so each parent object is asserted before the next line
		/// dereferences it to read its descriptor collections.
		/// </summary>
		public static void Assert(this ISetupMediaShareCommand request)
		{
			Assertion.NotNull(request, () => request);
			Assertion.NotNull(request.SetupMediaShareInfo, () => request.SetupMediaShareInfo);
			Assertion.NotNull(request.SetupMediaShareInfo.MediaShareNetShareCredentialDescriptors, () => request.SetupMediaShareInfo.MediaShareNetShareCredentialDescriptors);
			Assertion.NotNull(request.SetupMediaShareInfo.MediaShareNtfsCredentialDescriptors, () => request.SetupMediaShareInfo.MediaShareNtfsCredentialDescriptors);

			Assertion.NotNull(request.SetupSecureMediaShareInfo, () => request.SetupSecureMediaShareInfo);
			Assertion.NotNull(request.SetupSecureMediaShareInfo.MediaShareNetShareCredentialDescriptors, () => request.SetupSecureMediaShareInfo.MediaShareNetShareCredentialDescriptors);
			Assertion.NotNull(request.SetupSecureMediaShareInfo.MediaShareNtfsCredentialDescriptors, () => request.SetupSecureMediaShareInfo.MediaShareNtfsCredentialDescriptors);
			Assertion.NotNull(request.SecureShareMandatoryFolderList, nameof(request.SecureShareMandatoryFolderList));
		}

		public static void AssertMediaShareIsNotLocatedDirectlyOnSystemRoot(string mediaShareDrive)
		{
			// Resolves the root of the system folder's path; for example, C:\Windows\system32
			// gives C:\.
			var systemRootDrive = Directory.GetDirectoryRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

			// Only an exact, case-insensitive match counts: c:\ matches C:\, but C: without a
			// trailing separator does not, and neither does a subfolder such as C:\Media.
			if (string.Equals(mediaShareDrive, systemRootDrive, StringComparison.InvariantCultureIgnoreCase))
			{
				throw new ProvisioningException(new StringBuilder()
					.Append($"The SIDEXIS4 Media Share is located on the root of the local system drive. ")
					.Append($"In order to proceed, please move the content of the SIDEXIS4 Media Share manually to the a subfolder on ")
					.Append($"drive {mediaShareDrive} and modify the provisioning job - table entry of the column PdataPath.")
					.ToString());
			}
		}
	}
}

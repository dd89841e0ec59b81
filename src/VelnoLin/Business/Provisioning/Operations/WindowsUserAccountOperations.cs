/*
 * Creates, configures and deletes local Windows user accounts for provisioning. Creation validates
 * the request and password, reuses an existing account or creates one, enables it and grants
 * network logon, then grants service logon, batch logon and a non-expiring password only as the
 * request flags ask. Cancellation is checked between these steps, so a cancelled run can leave the
 * account partly configured.
 */
using System.DirectoryServices;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsUserManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Business.Provisioning.Validators;

namespace VelnoLin.Business.Provisioning.Operations
{
	[System.Obsolete("This is only used by the old provisioning. Remove after merge into Main.")]
	public abstract class WindowsUserAccountOperations
	{
		public static void CreateOrReplaceWindowsUser
		(
			IWindowsUserCreationInfo windowsUserCreationInfo,
			CancellationToken cancellationToken
		)
		{
			WindowsUserCreationInfoValidation.Assert(windowsUserCreationInfo);

			cancellationToken.ThrowIfCancellationRequested();

			var userName =
				windowsUserCreationInfo.Username;

			var password =
				windowsUserCreationInfo.Password;

			// The password is checked against policy before any account is looked up or created,
			// so a rejected password changes nothing.
			PolicyHelper.ValidatePasswordForWindowsUser(userName, password);

			// The password is passed only when a new account is created; an existing account is
			// reused as found.
			DirectoryEntry windowsUser =
				WindowsUserManager.GetLocalWindowsUserOrDefault(userName)
				??
				WindowsUserManager.CreateLocalWindowsUser(userName, password);

			// Network logon is granted on every call, whatever the request flags say.
			WindowsUserManager.SetPolicyForWindowsUser(WindowsUserManager.EnableWindowsUserAccount(windowsUser), LsaPolicy.SE_NETWORK_LOGON);

			cancellationToken.ThrowIfCancellationRequested();

			if (windowsUserCreationInfo.LogonAsService)
			{
				WindowsUserManager.SetPolicyForWindowsUser(windowsUser, LsaPolicy.SE_SERVICE_LOGON);
			}

			cancellationToken.ThrowIfCancellationRequested();

			if (windowsUserCreationInfo.LogonAsBatchJob)
			{
				WindowsUserManager.SetPolicyForWindowsUser(windowsUser, LsaPolicy.SE_BATCH_LOGON);
			}

			cancellationToken.ThrowIfCancellationRequested();

			if (windowsUserCreationInfo.PasswordNeverExpires)
			{
				WindowsUserManager.SetPasswordOfWindowsUserToNonExpire(windowsUser);
			}
		}

		/// <summary>
		/// Deleting a user that does not exist returns without error, so repeated deletes are
		/// harmless.
		/// </summary>
		public static void DeleteWindowsUser(string userName, CancellationToken cancellationToken)
		{
			Assertion
				.NotNullOrWhiteSpace
				(
					userName,
					nameof(userName)
				);

			cancellationToken.ThrowIfCancellationRequested();

			DirectoryEntry windowsUser =
				WindowsUserManager.GetLocalWindowsUserOrDefault(userName);

			if (windowsUser == default)
			{
				return;
			}

			WindowsUserManager.DeleteLocalWindowsUser(windowsUser);
		}
	}
}

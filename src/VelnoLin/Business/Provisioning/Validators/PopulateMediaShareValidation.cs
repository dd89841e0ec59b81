/*
 * Asserts that a media-share population command has credentials, a non-blank setup source
 * directory, public and secure shares that are present and report IsValid, and a move blacklist.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
	public static class PopulateMediaShareValidation
	{
		public static void Assert(this IPopulateMediaShare command)
		{
			Assertion.NotNull(command, () => command);
			Assertion.NotNull(command.ImpersonationUserCredentials, nameof(command.ImpersonationUserCredentials));
			Assertion.NotNullOrWhiteSpace(command.ServerSetupSourceDirectory, nameof(command.ServerSetupSourceDirectory));

			Assertion.NotNull(command.PublicMediaShare, nameof(command.PublicMediaShare));
			// The null check above must come first, because this line reads IsValid from the same
			// share.
			Assertion.IsTrue(command.PublicMediaShare.IsValid, nameof(command.PublicMediaShare.IsValid));

			Assertion.NotNull(command.SecureMediaShare, nameof(command.SecureMediaShare));
			Assertion.IsTrue(command.SecureMediaShare.IsValid, nameof(command.SecureMediaShare.IsValid));

			Assertion.NotNull(command.SecureMediaShareMoveBlackList, nameof(command.SecureMediaShareMoveBlackList));
		}
	}
}

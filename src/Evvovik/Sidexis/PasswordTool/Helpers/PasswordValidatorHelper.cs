/*
 * Returns true only when the password exactly matches one of two fixed literal strings, using
 * ordinal, case-sensitive comparison; null returns false.
 */
namespace Evvovik.Sidexis.PasswordTool.Helpers
{
    public abstract class PasswordValidatorHelper
    {
        public static bool IsStandardPassword(string password)
        {
            if ("<DEFAULT_PASSWORD_1>".Equals(password))
            {
                return true;
            }

            return "<DEFAULT_PASSWORD_2>".Equals(password);
        }
    }
}

/*
 * Read-only outcome of a password change attempt: whether it was canceled or succeeded, the
 * resulting password, and any exception.
 */
namespace Evvovik.Galdedor.PasswordTool.Models
{
    public interface IPasswordChangeResult
    {
        bool Canceled { get; }
        System.Exception Exception { get; }
        string Password { get; }
        bool PasswordChangedSuccessfully { get; }
    }
}

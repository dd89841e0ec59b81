/*
 * Four status kinds for inline messages; a default-initialized value is Success.
 */
namespace Evvovik.Galdedor.PasswordTool.Models
{
    public enum InlineStatusType
    {
        Success,
        Info,
        Warning,
        Error
    }
}

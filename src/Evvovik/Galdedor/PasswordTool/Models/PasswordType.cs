/*
 * Three kinds of password a change can target; a default-initialized value is SqlSa.
 */
namespace Evvovik.Galdedor.PasswordTool.Models
{
    public enum PasswordType
    {
        SqlSa,
        Galdedor4Service,
        GaldedorAdministrator
    }
}

/*
 * Holds a pattern requiring lowercase, uppercase, digit, symbol and eight characters minimum.
 */
namespace VelnoLin.Infrastructure.DatabaseManagement.PasswordManagement;


public abstract class PasswordPolicyHelper
{
    public static readonly string ValidationPattern =
        @"^(?=.*[a-z])(?=.*[A-Z])(?=.*[\d])(?=.*[\W]).{8,}$";
}

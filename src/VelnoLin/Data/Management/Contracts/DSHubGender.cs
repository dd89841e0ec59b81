/*
 * Three gender values; None comes first, so it is the enum default.
 */
namespace VelnoLin.Data.Management.Contracts
{
    public enum DSHubGender
    {
        None,
        Male,
        Female
    }
}

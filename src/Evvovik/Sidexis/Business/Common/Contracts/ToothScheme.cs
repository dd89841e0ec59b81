/*
 * Selects between the two tooth schemes Fdi and Uns.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public enum ToothScheme
    {
        Fdi,
        Uns
    }
}

/*
 * Enumerates two projection kinds: PA with value 0 and AP with value 1.
 */
namespace Evvovik.Sidexis.Business.Common.Configuration
{
    public enum CephProjectionType
    {
        PA = 0,
        AP = 1
    }
}

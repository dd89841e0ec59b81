/*
 * Two chart values; Fdi is 0, so an unset value reads as Fdi.
 */
namespace Evvovik.Api.AppServices.V5.Types.Configuration
{
    public enum DentalChart
    {
        Fdi,
        Ada
    }
}

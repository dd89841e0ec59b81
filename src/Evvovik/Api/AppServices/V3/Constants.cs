/*
 * Holds the "v3" route prefix used in RoutePrefix attributes.
 */
namespace Evvovik.Api.AppServices.V3
{
    internal class Constants
    {
        public const string VersionRoutePrefix = "v3";
    }
}

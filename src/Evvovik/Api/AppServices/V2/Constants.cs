/*
 * Version route segment shared by the v2 route prefixes and generated URLs.
 */
namespace Evvovik.Api.AppServices.V2
{
    internal class Constants
    {
        public const string VersionRoutePrefix = "v2";
    }
}

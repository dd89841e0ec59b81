/*
 * Holds the route prefix and authenticator name shared by the V5 controllers.
 */
namespace Evvovik.Api.AppServices.V5 {
    class Constants {
        public const string VersionRoutePrefix = "v5";
        public const string BasicAuthenticatorName = "FooBar";
    }
}

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.SidexisAssetConfiguration
{
    /// <summary>
    /// The credentials with which the client loads assets (device pages, icons and images) from
    /// https addresses; the converters and the network device manager send them as basic
    /// credentials. Unset, they are null and the request goes without a user.
    /// </summary>
    public static class SidexisAssetConfiguration
    {
        public static string UserId { get; set; }

        public static string AccessToken { get; set; }
    }
}

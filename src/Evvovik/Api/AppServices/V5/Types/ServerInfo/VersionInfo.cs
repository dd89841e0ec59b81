namespace Evvovik.Api.AppServices.V5.Types.ServerInfo
{
    /// <summary>
    /// Version of the installed server.
    /// </summary>
    public class VersionInfo
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public int Build { get; set; }
    }
}

namespace Evvovik.Api.AppServices.V4.Types.Device
{
    /// <summary>
    /// A free key and value that a device registers with.
    /// </summary>
    public class UserDefinedInformation
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

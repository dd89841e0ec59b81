namespace Evvovik.Api.Common.V2.Settings
{
    public enum SettingsScope
    {
        /// <summary>
        /// All stations
        /// </summary>
        Global,

        /// <summary>
        /// Only the current station, as opposed to Global.
        /// </summary>
        Station
    }
}

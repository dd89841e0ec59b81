namespace Evvovik.Acquisition.Common.Defines
{
    /// <summary>
    /// Defines different sensor types.
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// No sensor
        /// </summary>
        None = -1,
        /// <summary>
        /// Ajat
        /// </summary>
        Ajat = 1, 
        /// <summary>
        /// Hamamatsu
        /// </summary>
        Hamamatsu, 
        /// <summary>
        /// TDI
        /// </summary>
        TDI, 
    }
}

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Represents a request that can be used with the base response type. 
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Server-side logging contract that provides an internal log message with potentially sensitive details.
        /// </summary>
        string ToLogMessageInternal();
    }
}

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>
    /// TypeIdentifier can become a file name, so it must not contain delimiters or characters that
    /// need escaping.
    /// </summary>
    public interface IVersionableConfiguration
    {
        /// <summary>
        /// This name is used for e.g. as a file name, be carefull not to include any characters which are used
        /// as delimiters or which need escaping
        /// </summary>
        string TypeIdentifier { get; }
    }
}

using System.Runtime.Serialization;
using System.Security.Permissions;
using VelnoLin.Tools.Properties;

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// This exception occurs when a data provider is missing from the implementation.
    /// </summary>
    public class FenterixMissingDataProviderException : FenterixMissingDataException
    {
        /// <summary>
        /// This is the only constructor, and it is implicitly private, so code outside this class
        /// cannot create this type directly.
        /// </summary>
        FenterixMissingDataProviderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

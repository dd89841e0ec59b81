using System.Runtime.Serialization;
using VelnoLin.Tools.Properties;

#pragma warning disable 1591

namespace VelnoLin.Tools.Exceptions
{
    /// <summary>
    /// Represents an exception that occurs when the repository for a specific class was not set or defined.
    /// </summary>
    public class FenterixMissingRepositoryException : FenterixMissingDataException
    {
        /// <summary>
        /// This constructor is used only when the exception is deserialized, and it restores the
        /// state kept by the base class.
        /// </summary>
        private FenterixMissingRepositoryException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }

        /// <summary>
        /// Creates a new <see cref="FenterixMissingRepositoryException"/> instance.
        /// </summary>
        public FenterixMissingRepositoryException() : base(ExceptionResources.FenterixMissingRepositoryException_Message)
        {
        }
    }
}

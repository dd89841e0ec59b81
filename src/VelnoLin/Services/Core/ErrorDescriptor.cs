using System.Diagnostics;
using System.Runtime.Serialization;

namespace VelnoLin.Services.Core
{
    /// <summary>
    /// Error descriptor.
    /// </summary>
    [DataContract]
    public partial struct ErrorDescriptor
    {
        /// <summary>
        /// Every descriptor from this shortcut carries error code 100, whatever component code is
        /// passed in.
        /// </summary>
        public static ErrorDescriptor ExceptionDescriptor(int componentCode)
        {
            return new ErrorDescriptor(componentCode, 100);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [DebuggerStepThrough]
        public ErrorDescriptor(int componentCode)
            : this()
        {
            // ErrorCode stays 0 here, because the chained this() zeroes every field first.
            ComponentCode = componentCode;
        }

        /// <summary>
        /// Constructor with the component code and the error code within that component.
        /// </summary>
        [DebuggerStepThrough]
        public ErrorDescriptor(int componentCode, int errorCode)
            : this(componentCode)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Component code.
        /// </summary>
        [DataMember]
        public int ComponentCode
        {
            get; private set;
        }

        /// <summary>
        /// Error code.
        /// </summary>
        [DataMember]
        public int ErrorCode
        {
            // The private setter still lets DataContract deserialization fill this value.
            get; private set;
        }
    }
}

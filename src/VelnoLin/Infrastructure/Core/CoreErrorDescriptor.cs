/*
 * Holds a component code and an error code whose setters are private, so callers cannot change a
 * descriptor after it is built; CreateExceptionDescriptor always sets the error code to 100.
 */
namespace VelnoLin.Infrastructure.Core
{
    public partial struct CoreErrorDescriptor
    {
        public static CoreErrorDescriptor CreateExceptionDescriptor(int componentCode)
        {
            return new CoreErrorDescriptor(componentCode, 100);
        }

        /// <summary>
        /// Chains to this() so every field starts at its default value; the error code stays 0
        /// here.
        /// </summary>
        public CoreErrorDescriptor(int componentCode)
            : this()
        {
            ComponentCode = componentCode;
        }

        public CoreErrorDescriptor(int componentCode, int errorCode)
            : this()
        {
            ComponentCode = componentCode;
            ErrorCode = errorCode;
        }

        public int ComponentCode { get; private set; }

        public int ErrorCode { get; private set; }
    }
}

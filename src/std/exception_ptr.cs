using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Evvovik.Quatato.Utilities;

namespace std
{
    /// <summary>
    /// An opaque native exception pointer. Copying and destruction are delegated
    /// to the runtime's __ExceptionPtr functions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    unsafe struct exception_ptr
    {
        /// <summary>
        /// Opaque storage only; the 16-byte size from StructLayout is what matters, not this field.
        /// </summary>
        private long _ptr;



        /// <summary>
        /// The copy and destroy hooks pass the work to the native runtime, so the native
        /// exception's reference count stays correct.
        /// </summary>
        [SpecialName]
        public static void Copy(exception_ptr* self, exception_ptr* that)
        {
            Module1.__ExceptionPtrCopy(self, that);
        }


        [SpecialName]
        public static void Destroy(exception_ptr* ptr)
        {
            Module1.__ExceptionPtrDestroy(ptr);
        }


    };
}

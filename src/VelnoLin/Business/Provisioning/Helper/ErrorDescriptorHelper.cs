using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Helper to return error descriptors for a specific component..
    /// </summary>
    public class ErrorDescriptorHelper 
    {
        private readonly int _component;

        /// <summary>
        /// The component code is fixed per instance, so every descriptor it creates shares it; no
        /// range check is made.
        /// </summary>
        public ErrorDescriptorHelper(int component)
        {
            _component = component;
        }

        /// <summary>
        /// Get an error descriptor for a specific error code.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public ErrorDescriptor GetErrorDescriptor(int errorCode)
        {
            // For example, a helper built with 7 returns the descriptor (7, errorCode).
            return new ErrorDescriptor(_component, errorCode);
        }
    }
}

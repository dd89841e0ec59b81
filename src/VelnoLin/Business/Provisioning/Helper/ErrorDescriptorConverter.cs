using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Services.Core;

namespace VelnoLin.Business.Provisioning.Helper
{
    /// <summary>
    /// Defines the conversion between an internal <see cref="CoreErrorDescriptor"/> and a service error descripter <see cref="ErrorDescriptor"/>.
    /// A service error descriptor is used to communicate to the external interface whereas the core error descriptor is used internally..
    /// </summary>
    public abstract class ErrorDescriptorConverter
    {
        /// <summary>
        /// Converts a core error descriptor to a service error descriptor.
        /// </summary>
        /// <param name="coreErrorDescriptor"></param>
        /// <returns></returns>
        public static ErrorDescriptor Convert(CoreErrorDescriptor coreErrorDescriptor)
        {
            // Rejects null before the property reads below.
            Assertion.NotNull(coreErrorDescriptor, () => coreErrorDescriptor);

            // Only the component and error codes cross the service boundary; nothing else on the
            // core descriptor is passed on.
            return new ErrorDescriptor(coreErrorDescriptor.ComponentCode, coreErrorDescriptor.ErrorCode);
        }
    }
}

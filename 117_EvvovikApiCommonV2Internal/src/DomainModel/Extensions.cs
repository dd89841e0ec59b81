using System;
using Evvovik.Api.Common.V2.DomainModel;

namespace Evvovik.Api.Common.V2.Internal.DomainModel
{
    internal static class Extensions
    {
        /// <summary>
        /// Maps core order states one to one. Any other core value throws
        /// ArgumentOutOfRangeException, so a state added to the core also needs a case here.
        /// </summary>
        public static OrderState ToApi(this VelnoLin.Tools.Order.OrderState that)
        {
            switch (that)
            {
                case VelnoLin.Tools.Order.OrderState.Executing:
                    return OrderState.Executing;
                case VelnoLin.Tools.Order.OrderState.Cancelled:
                    return OrderState.Cancelled;
                case VelnoLin.Tools.Order.OrderState.Completed:
                    return OrderState.Completed;
                case VelnoLin.Tools.Order.OrderState.Discontinued:
                    return OrderState.Discontinued;
                default:
                    throw new ArgumentOutOfRangeException(nameof(that));
            }
        }

        /// <summary>
        /// Same strict rule: a core Sex value without a case here throws instead of becoming
        /// unknown.
        /// </summary>
        public static Sex ToApi(this VelnoLin.Tools.Sex that)
        {
            switch (that)
            {
                case VelnoLin.Tools.Sex.unknown:
                    return Sex.unknown;
                case VelnoLin.Tools.Sex.male:
                    return Sex.male;
                case VelnoLin.Tools.Sex.female:
                    return Sex.female;
                default:
                    throw new ArgumentOutOfRangeException(nameof(that));
            }
        }

        public static OrderExecutionMode ToApi(this VelnoLin.Business.OrderManagement.Contracts.OrderExecutionMode? that)
        {
            // A missing execution mode means the order is not bound to a device, so it maps to
            // AnyCompatibleDevice.
            if (!that.HasValue)
            {
                return OrderExecutionMode.AnyCompatibleDevice;
            }
            switch (that)
            {
                case VelnoLin.Business.OrderManagement.Contracts.OrderExecutionMode.AssignedDevice:
                    return OrderExecutionMode.AssignedDevice;
                case VelnoLin.Business.OrderManagement.Contracts.OrderExecutionMode.AnyCompatibleDevice:
                    return OrderExecutionMode.AnyCompatibleDevice;
                // A value that is present but unmapped still throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(that), that, null);
            }
        }
    }
}
